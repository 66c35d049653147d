// Stand-in for the csvorbis library, which no registry here serves: only the members that
// FenveTo calls, each handed on to NVorbis' VorbisReader.
using System;
using System.Collections.Generic;
using System.IO;
using NVorbis;
using NVorbis.Contracts;

namespace csvorbis
{
	/// <summary>
	/// An Ogg Vorbis file read from a stream
	/// </summary>
	public class VorbisFile
	{
		VorbisReader _reader;
		int _serial;

		/// <summary>
		/// Constructor - throws if the stream is not Ogg Vorbis
		/// </summary>
		/// <param name="stream">Stream holding the whole file</param>
		public VorbisFile(Stream stream)
		{
			// NVorbis gives no serial number: it is in bytes 14-17 of the first Ogg page.
			byte[] page = new byte[18];
			stream.Read(page, 0, 18);
			_serial = BitConverter.ToInt32(page, 14);
			stream.Position = 0;
			_reader = new VorbisReader(stream, true);
		}

		public int bitrate(int i)
		{
			return _reader.NominalBitrate;
		}

		public Info getInfo(int i)
		{
			return new Info(_reader.Channels, _reader.SampleRate);
		}

		public int streams()
		{
			return _reader.Streams.Count;
		}

		public int serialnumber(int i)
		{
			return _serial;
		}

		/// <summary>
		/// The comments of every stream
		/// </summary>
		public Comment[] getComment()
		{
			Comment[] comments = new Comment[_reader.Streams.Count];
			for (int i = 0; i < comments.Length; i++) {
				comments[i] = getComment(i);
			}
			return comments;
		}

		/// <summary>
		/// The comments of stream i, -1 for the current one
		/// </summary>
		public Comment getComment(int i)
		{
			return new Comment(i < 0 ? _reader.Tags : _reader.Streams[i].Tags);
		}
	}

	public class Info
	{
		public int channels;
		public int rate;

		public Info(int channels, int rate)
		{
			this.channels = channels;
			this.rate = rate;
		}
	}

	public class Comment
	{
		ITagData _tags;

		public Comment(ITagData tags)
		{
			_tags = tags;
		}

		public string getVendor()
		{
			return _tags.EncoderVendor;
		}

		/// <summary>
		/// The user comments, as NAME=value
		/// </summary>
		public override string ToString()
		{
			List<string> comments = new List<string>();
			foreach (KeyValuePair<string, IReadOnlyList<string>> tag in _tags.All) {
				foreach (string value in tag.Value) {
					comments.Add(tag.Key + "=" + value);
				}
			}
			return String.Join("; ", comments);
		}
	}
}
