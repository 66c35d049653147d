/*
 * Tests DBFile and OggStream on voice files written into a fresh temporary directory per test
 * instance, which Dispose deletes with its contents. writeVoiceFile lays out the format by hand:
 * header value, clip count, total length, offset table, zero padding to 2064, then each clip
 * behind a 7-byte header whose form depends on its size. The tests check clip details, total
 * length, export, header generation on replace, byte-identical saving and the exceptions for bad
 * files, numbers and names.
 */
using System;
using System.IO;
using Xunit;

namespace FenveTo.Tests
{
	public class DBFileTests : IDisposable
	{
		// a.ogg: 5837 bytes (constant header form), b.ogg: 52514 bytes (linear form)
		private byte[] _a = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "clips", "a.ogg"));
		private byte[] _b = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "clips", "b.ogg"));
		private string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public DBFileTests()
		{
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		private byte[] clip(int no, byte[] first)
		{
			// A given first replaces clip 0 only. Otherwise even numbers get a and odd numbers get
			// b, so 75 clips hold 38 a and 37 b.
			return no == 0 && first != null ? first : no % 2 == 0 ? _a : _b;
		}

		/// <summary>
		/// Writes a voice file by the layout in DBFile's comment, clips a and b taking turns
		/// </summary>
		private string writeVoiceFile(long header = 0, int count = 75, byte[] first = null)
		{
			string path = Path.Combine(_dir, "voice.db");
			using (BinaryWriter bw = new BinaryWriter(File.Create(path))) {
				bw.Write(header);
				bw.Write(count);
				// This placeholder is patched once all clips have been written.
				bw.Write(0);	// total length, written at the end
				int offset = 2064;
				for (int i = 0; i < count; i++) {
					bw.Write(offset);
					offset += 7 + clip(i, first).Length;
				}
				// With 75 clips, 16 + 4 × 75 = 316 bytes have been written, so 1748 zero bytes
				// bring the data start to 2064.
				bw.Write(new byte[2064 - bw.BaseStream.Position]);
				for (int i = 0; i < count; i++) {
					byte[] data = clip(i, first);
					bw.Write(new byte[] { 0x78, 0xDA });
					// Clips over 32767 bytes use form 0, with length − 9 and its complement to
					// 65535. For b, 52505 is written as 0x19 0xCD and 13030 as 0xE6 0x32.
					if (data.Length > 0x7FFF) {
						bw.Write((byte) 0);
						bw.Write((ushort) (data.Length - 9));
						bw.Write((ushort) (65535 - (data.Length - 9)));
					} else {
						// Form 1 writes length − 4 and −(length − 3) as shorts. For a, 5833 is
						// written as 0xC9 0x16 and −5834 as 0x36 0xE9.
						bw.Write((byte) 1);
						bw.Write((short) (data.Length - 4));
						bw.Write((short) -(data.Length - 3));
					}
					bw.Write(data);
				}
				bw.Seek(12, SeekOrigin.Begin);
				// The end offset minus 2064 is the sum of 7 + length over all clips, which is the
				// same sum as OggStreams.ByteLength.
				bw.Write(offset - 2064);
			}
			return path;
		}

		[Fact]
		public void OpenListsClipsWithTheirDetails()
		{
			DBFile db = new DBFile(writeVoiceFile());
			Assert.Equal(75, db.CountStreams());
			// Clip 73 is odd and so holds b, while 74 is even and holds a.
			Assert.Equal(_b, db.GetOggStream(73).Bytestream);
			OggStream os = db.GetOggStream(74);
			Assert.Equal(_a, os.Bytestream);
			Assert.Equal(5837, os.Length);
			Assert.Equal(24000, os.Bitrate);
			Assert.Equal(1, os.Channels);
			Assert.Equal(22050, os.SamplingRate);
			Assert.Equal(1, os.Streams);
			Assert.Equal(0x153bf0a7, os.Serial);
			Assert.Equal("Xiph.Org libVorbis I 20200704 (Reducing Environment)", os.Vendor);
			Assert.Equal("TITLE=turn left", os.Comments);
		}

		[Fact]
		public void ShowsTheOpenFile()
		{
			string path = writeVoiceFile();
			DBFile db = new DBFile(path);
			Assert.Equal("voice.db", db.getFilename());
			Assert.Equal(path, db.getFullPath());
			// 38 a clips and 37 b clips, each counted with its 7-byte header.
			Assert.Equal(38 * (7 + 5837) + 37 * (7 + 52514), db.Length());
		}

		[Fact]
		public void ExportWritesTheClip()
		{
			string file = Path.Combine(_dir, "clip.ogg");
			new DBFile(writeVoiceFile()).GetOggStream(1).SaveToFile(file, null);
			Assert.Equal(_b, File.ReadAllBytes(file));
		}

		[Fact]
		public void ReplaceGeneratesTheHeader()
		{
			OggStream os = new DBFile(writeVoiceFile()).GetOggStream(1);
			os.Bytestream = _a;
			Assert.Equal(new byte[] { 0x78, 0xDA, 1, 0xC9, 0x16, 0x36, 0xE9 }, os.Streamheader);	// 5833, -5834
			os.Bytestream = _b;
			Assert.Equal(new byte[] { 0x78, 0xDA, 0, 0x19, 0xCD, 0xE6, 0x32 }, os.Streamheader);	// 52505, 13030
		}

		[Fact]
		public void SaveWritesTheLayoutAndOpensAgain()
		{
			string path = writeVoiceFile();
			string saved = Path.Combine(_dir, "saved.db");
			DBFile db = new DBFile(path);
			db.saveToDBFile(saved);
			Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(saved));

			db.GetOggStream(0).Bytestream = _b;
			db.saveToDBFile(saved);
			// The expected bytes come from a file written with b first, so saving must recompute
			// every offset and the total length after the size change.
			Assert.Equal(File.ReadAllBytes(writeVoiceFile(first: _b)), File.ReadAllBytes(saved));
			Assert.Equal(_b, new DBFile(saved).GetOggStream(0).Bytestream);
		}

		[Fact]
		public void OpenRejectsWhatIsNoVoiceFile()
		{
			Assert.Contains("none.db", Assert.Throws<FileNotFoundException>(() => new DBFile(Path.Combine(_dir, "none.db"))).Message);
			// These are, in turn, a header value of 1, one clip fewer than the stored layout, and
			// a first clip of 100 zero bytes.
			Assert.Throws<InvalidDataException>(() => new DBFile(writeVoiceFile(header: 1)));
			Assert.Throws<InvalidDataException>(() => new DBFile(writeVoiceFile(count: 74)));
			Assert.Throws<InvalidDataException>(() => new DBFile(writeVoiceFile(first: new byte[100])));
		}

		[Fact]
		public void ClipRejectsBadNumbersAndFiles()
		{
			DBFile db = new DBFile(writeVoiceFile());
			Assert.Throws<IndexOutOfRangeException>(() => db.GetOggStream(75));
			OggStream os = db.GetOggStream(0);
			// 65536 bytes formats as "64.0 KB" through FormatSize, and the message must contain
			// that size.
			Assert.Contains("64.0 KB", Assert.Throws<OverflowException>(() => os.Bytestream = new byte[65536]).Message);
			Assert.Throws<InvalidDataException>(() => os.Bytestream = new byte[100]);
			// Both rejected assignments leave clip 0 holding its original data.
			Assert.Equal(_a, os.Bytestream);
		}

		[Fact]
		public void SaveRejectsBadNames()
		{
			DBFile db = new DBFile(writeVoiceFile());
			Assert.Throws<ArgumentNullException>(() => db.saveToDBFile(""));
			Assert.Throws<DirectoryNotFoundException>(() => db.saveToDBFile(Path.Combine(_dir, "none", "saved.db")));
		}
	}
}
