/*
 * Loads and saves a container file that holds a list of Ogg streams. The constructor checks that
 * the first eight bytes are zero and that the stream count stored at byte 8 is 75. It then reads
 * one Int32 offset per stream and, at each offset, a 7-byte header followed by the stream's data,
 * into the shared OggStreams list. saveToDBFile writes the same layout back after recomputing the
 * offsets.
 */
#region using
using System;
using System.IO;
using System.Resources;
using FenveTo.Exceptions;
#endregion using

namespace FenveTo
{
	class DBFile
	{
		private string _filename;
		private ResourceManager _rm;
		
		private OggStreams _streams = new OggStreams();
		
		public DBFile(string filename)
		{
			_filename = filename;
			// Error messages come from a resource set whose name is this class's namespace plus
			// ".Properties.Resources".
			_rm = new ResourceManager(GetType().Namespace + ".Properties.Resources",GetType().Assembly);
			
			// release streams from memory
			_streams.Clear();
			
			// Plausibilitätsprüfung
			if (!File.Exists(filename)) {
				throw ExceptionFactory.FileNotFoundException(String.Format(_rm.GetString("FileNotFound"),Path.GetFileName(filename)));
			}

			try {
				using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read)) {
					BinaryReader br = new BinaryReader(fs);
					byte[] tmp = new byte[8];
					
					br.BaseStream.Read(tmp, 0, 8); 
					// The Int64 is zero only when all eight header bytes are zero, so any nonzero
					// byte rejects the file.
					if (BitConverter.ToInt64(tmp, 0) != 0) {	// header incorrect?
						throw ExceptionFactory.InvalidDataException(String.Format(_rm.GetString("InvalidFile"), Path.GetFileName(filename)));					
					}
					
					br.BaseStream.Seek(8, System.IO.SeekOrigin.Begin);
					br.BaseStream.Read(tmp, 0, 8);
					// Bytes 8–11 hold the stream count and bytes 12–15 a length, both read from
					// the same 8-byte buffer.
					int streamCount = BitConverter.ToInt32(tmp, 0);
					int streamLength = BitConverter.ToInt32(tmp, 4);
					
					if (streamCount != 75) {
						throw ExceptionFactory.InvalidDataException(String.Format(_rm.GetString("InvalidFile"), Path.GetFileName(filename)));					
					}
					
					
					// create streams
					tmp = new byte[4];
					// The reader sits at byte 16 after the previous read, so the offset table
					// follows directly. 75 offsets occupy bytes 16–315.
					for (int i = 0; i < streamCount; i++) {
						br.BaseStream.Read(tmp, 0, 4);
						_streams.AddLast(new OggStream(BitConverter.ToInt32(tmp, 0)));
					}
					
					// load streams
					System.Collections.Generic.LinkedListNode<OggStream> o = _streams.First;
					
					for (int i = 0; i < _streams.Count; i++) {
						// Offsets are absolute file positions, so each stream is found by seeking
						// from the beginning.
						br.BaseStream.Seek(o.Value.Offset, System.IO.SeekOrigin.Begin);
						// read streamheader
						byte[] data = new byte[7];	// vorbis header should be 7 bytes long
						br.BaseStream.Read(data, 0, 7);
						o.Value.Streamheader = data;
						
						// read datastream
						data = new byte[o.Value.Length];
						// After the 7-byte read the position is already at Offset + 7, and this
						// seek sets it there again.
						br.BaseStream.Seek(o.Value.Offset + 7, System.IO.SeekOrigin.Begin);	// the datastream starts after the streamheader (7 = length streamheader)
						br.BaseStream.Read(data, 0, o.Value.Length);
						o.Value.Bytestream = data;
						
						o = o.Next;
					}
				}
			} catch {
				throw;
			}
		}
		
		public OggStream GetOggStream(int no)
		{
			// Only the upper bound is checked. The stream is found by walking the linked list from
			// the first node, taking `no` steps.
			if (no < _streams.Count) {
				System.Collections.Generic.LinkedListNode<OggStream> os = _streams.First;
				for (int i = 0; i < no; i++) {
					os = os.Next;
				}
				return os.Value;
			} else {
				throw ExceptionFactory.IndexOutOfRangeException(String.Format(_rm.GetString("StreamNotExist"), no));
			}	
		}
		public string getFilename()
		{
			return Path.GetFileName(_filename);
		}
		
		public string getFullPath()
		{
			return _filename;
		}
		
		public int Length()
		{
			return _streams.ByteLength;
		}
		
		public int CountStreams()
		{
			return _streams.Count;
		}
		
		/// <summary>
		/// Method to save a DBFile.
		///  - There are written the Oggstreams and theirs informations.
		/// </summary>
		public void saveToDBFile(string PathAndFileName)
		{
			if (String.IsNullOrEmpty(PathAndFileName)) {
				throw ExceptionFactory.ArgumentNullException(_rm.GetString("FilenameEmpty"));
			}
			
			if (!Directory.Exists(Path.GetDirectoryName(PathAndFileName))) {
				throw ExceptionFactory.DirectoryNotFoundException(string.Format(_rm.GetString("DirectoryNotFound"), Path.GetDirectoryName(PathAndFileName)));
			}
			
			try {
				// Offsets are recomputed first so the offset table written below matches where the
				// data actually lands after the padding.
				_streams.UpdateOffsets();
				
				// now save
				using (FileStream fs = File.Open(PathAndFileName, FileMode.Create)) {
					BinaryWriter bw = new BinaryWriter(fs);
					
					// write header
					byte[] tmp = new byte[8];
					// Eight zero bytes satisfy the constructor's header check.
					bw.Write(tmp);
					bw.Write(BitConverter.GetBytes(_streams.Count));
					bw.Write(BitConverter.GetBytes(_streams.ByteLength));
					
					// write streamoffsets
					System.Collections.Generic.LinkedListNode<OggStream> os = _streams.First;
					for (int i = 0; i < _streams.Count; i++) {
						bw.Write(BitConverter.GetBytes(os.Value.Offset));
						os = os.Next;
					}
					
					// fill free space in headersection with zeros
					while (bw.BaseStream.Position < 2064) {
						// The header region is padded to 2064 bytes. With 75 streams, 16 + 300 =
						// 316 bytes have been written, so 1748 zeros follow and the first stream
						// starts at 2064.
						bw.Write((byte) 0);
					}
					
					// write datastreams
					os = _streams.First;
					for (int i = 0; i < _streams.Count; i++) {
						// Header and data are written back to back, matching the loader's reads at
						// Offset and Offset + 7.
						bw.Write(os.Value.Streamheader);
						bw.Write(os.Value.Bytestream);
						os = os.Next;
					}
				}
			} catch (Exception e){
				throw e;
			}			
		}
	}
}
