using System;
using System.IO;
using System.Windows.Forms;
using System.Resources;

namespace FenveTo
{
	/// <summary>
	/// Handling class for Ogg Vorbis-Streams
	/// </summary>
	internal class OggStream
	{
		int _offset;
		byte[] _bytestream;
		byte[] _streamheader;
        csvorbis.VorbisFile aVorbisFile;
        ResourceManager _rm;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="bytestream">Bytestream</param>
		public OggStream(byte[] bytestream) : this()
		{
			// A null bytestream is silently ignored and keeps whatever was set before.
			Bytestream = bytestream;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="offset">Offset</param>
		public OggStream(int offset) : this()
		{
			Offset = offset;
		}

		/// <summary>
		/// Constructor - init 
		/// </summary>
		public OggStream()
		{
            _rm = new ResourceManager(GetType().Namespace + ".Properties.Resources", GetType().Assembly);
		}

		/// <summary>
		/// Offset of the bytestream
		/// </summary>
		public int Offset 
		{
			get { return _offset; }
			set { _offset = value; }
		}

		/// <summary>
		/// Bytestream containing the ogg vorbis
		/// </summary>
		public byte[] Bytestream
		{
			get { return _bytestream; }
			set 
			{
				// Don't exceed the length limitation
				if (value != null)
				{
					// The limit of 65535 bytes keeps Length - 9 within the unsigned 16-bit field
					// of the linear header.
					if (value.Length <= UInt16.MaxValue)
					{
                        try
                        {
                            // The clip is parsed before anything is stored, so a stream that fails
                            // to parse leaves the previous bytestream and reader untouched. Any
                            // parser error is reported as invalid data.
                            aVorbisFile = new csvorbis.VorbisFile(new MemoryStream(value));
                            _bytestream = value;
                        }
                        catch
                        {
                            throw FenveTo.Exceptions.ExceptionFactory.InvalidDataException(_rm.GetString("NotVorbis"));
                        }
					}
					else
					{
                        throw FenveTo.Exceptions.ExceptionFactory.OverflowException(String.Format(_rm.GetString("FileTooBig"), SizeManager.FormatSize(value.Length)));
					}
				}
			}
		}

		/// <summary>
		/// Bytes containing the stream header
		/// </summary>
		public byte[] Streamheader
		{
			get
			{
				// Generate streamheader if bytestream is there
				if (_bytestream != null)
				{
					// While a bytestream is present, the header is rebuilt on every read, so a
					// header assigned through the setter is not returned.
					return generateStreamheader();
				}
				else
				{
					// Return if bytestream is not there
					return _streamheader;
				}
			}
			set
			{
				// Check if this is a streamheader-tagged stream
				if (value[0] == 0x78 && value[1] == 0xDA)
				{
					_streamheader = value;
				}
				else
				{
					throw new InvalidDataException("Bytestream is not tagged as Audio.");
				}
			}
		}

		/// <summary>
		/// Length of the stream (real length, not from streamheader)
		/// </summary>
		public int Length
		{
			get
			{
				// Return if there's no bytestream but only a streamheader
				if (_bytestream == null && _streamheader != null)
				{
					// Byte 2 selects the form. This reverses generateStreamheader by adding back 4
					// for constant or 9 for linear, and any other type byte yields 0.
					if (Streamheader[2] == 1)
					{
						// Length on constant sizes
						return BitConverter.ToInt16(Streamheader, 3) + 4;
					}
					else if (Streamheader[2] == 0)
					{
						// Length on linear sizes
						return BitConverter.ToUInt16(Streamheader, 3) + 9;
					}
					else
					{
						return 0;
					}
				}
				else // otherwise return length of bytestream
				{
					return _bytestream.Length;
				}
			}
		}

		/// <summary>
		/// Bitrate of the Vorbis
		/// </summary>
		public int Bitrate
		{
			get
			{
                // Bitrate, Channels, Streams, SamplingRate, Serial, Vendor and Comments all need a
                // bytestream to have been set first, since only that creates the reader.
                return aVorbisFile.bitrate(-1);
			}
		}

		/// <summary>
		/// Audio channels
		/// </summary>
		public int Channels
		{
			get
			{
                return aVorbisFile.getInfo(-1).channels;
			}
		}

		/// <summary>
		/// Chained liked list of Ogg Vorbis data
		/// </summary>
		public int Streams
		{
			get
			{
                return aVorbisFile.streams();
			}
		}

		/// <summary>
		/// Sampling rate of the Vorbis
		/// </summary>
		public int SamplingRate
		{
			get
			{
                return aVorbisFile.getInfo(-1).rate;
			}
		}

        /// <summary>
        /// Serial number of the Vorbis file
        /// </summary>
        public int Serial
        {
            get
            {
                return aVorbisFile.serialnumber(-1);
            }
        }

        /// <summary>
        /// Vendor that encoded this Vorbis file
        /// </summary>
        public string Vendor
        {
            get
            {
                return aVorbisFile.getComment()[0].getVendor();
            }
        }

		/// <summary>
		/// Comments in the Ogg Vorbis comment section
		/// </summary>
		public string Comments
		{
			get
			{
                return aVorbisFile.getComment(-1).ToString();
			}
		}

		/// <summary>
		/// Saves the Bytestream to a file
		/// </summary>
		/// <param name="filename">Filename</param>
		/// <param name="owner">Owner control</param>
		public void SaveToFile(string filename, Control owner)
		{
			// FileMode.Create overwrites an existing file. Only the raw bytestream is written,
			// without a stream header.
			Stream outstream = File.Open(filename, FileMode.Create);
			try
			{
				BinaryWriter binwriter = new BinaryWriter(outstream);
				binwriter.Write(Bytestream);
			}
			finally
			{
				outstream.Close();
			}
		}

		/// <summary>
		/// Generates a Streamheader from the bytestream.
		/// Only to be used if a bytestream is present
		/// </summary>
		/// <returns>Streamheader</returns>
		private byte[] generateStreamheader()
		{
			byte[] streamheader = new byte[7];

			// Always define Ogg Vorbis
			streamheader[0] = 0x78;
			streamheader[1] = 0xDA;

			// Clips longer than 0x7FFF bytes use the linear form, because Length - 4 would no
			// longer fit in a signed 16-bit field.
			if (Length > Int16.MaxValue)
			{
				// Linear
				streamheader[2] = 0;
				// Bytes 3-4 hold Length - 9 and bytes 5-6 hold 65535 minus that. For a 40000-byte
				// clip that gives 39991 and 25544.
				BitConverter.GetBytes((UInt16)(Length - 9)).CopyTo(streamheader, 3);
				BitConverter.GetBytes((UInt16)(UInt16.MaxValue - (Length - 9))).CopyTo(streamheader, 5);
			}
			else
			{
				// Constant
				streamheader[2] = 1;
				// Bytes 3-4 hold Length - 4 and bytes 5-6 hold -(Length - 3). For a 1000-byte clip
				// that gives 996 and -997.
				BitConverter.GetBytes((Int16)(Length - 4)).CopyTo(streamheader, 3);
				BitConverter.GetBytes((Int16)(-(Length-3))).CopyTo(streamheader, 5);
			}

			return streamheader;
		}
	}
}
