// Stand-in for SharpAvi (SharpAvi.Output.AviWriter, IAviVideoStream, the MJPEG WPF encoding stream):
// writes a real AVI 1.0 file (RIFF 'AVI ', one MJPG video stream, 'idx1' index) with only the
// members the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SharpAvi
{
	/// <summary>Marker so that <c>using SharpAvi;</c> names a namespace of this assembly.</summary>
	internal static class KnownFourCCs
	{
		public const string MotionJpeg = "MJPG";
	}
}

namespace SharpAvi.Codecs
{
	/// <summary>Marker so that <c>using SharpAvi.Codecs;</c> names a namespace of this assembly.</summary>
	internal static class CodecIds
	{
		public const string MotionJpeg = SharpAvi.KnownFourCCs.MotionJpeg;
	}
}

namespace SharpAvi.Output
{
	public interface IAviVideoStream
	{
		int Width { get; }
		int Height { get; }
		/// <summary>Writes one frame: 32-bit BGR pixels, top row first.</summary>
		void WriteFrame(bool isKeyFrame, byte[] frameData, int startIndex, int count);
	}

	public static class EncodingStreamFactory
	{
		/// <summary>Adds a video stream whose frames are encoded as JPEG pictures of the given quality (1-100).</summary>
		public static IAviVideoStream AddMJpegWpfVideoStream(this AviWriter writer, int width, int height, int quality = 70)
		{
			return writer.addStream(new MJpegStream(width, height, quality));
		}
	}

	internal class MJpegStream : IAviVideoStream
	{
		private readonly int quality;
		internal readonly List<byte[]> Frames = new List<byte[]>();
		internal readonly List<bool> KeyFrames = new List<bool>();

		public MJpegStream(int width, int height, int quality)
		{
			Width = width;
			Height = height;
			this.quality = Math.Max(1, Math.Min(100, quality));
		}

		public int Width { get; }
		public int Height { get; }

		public void WriteFrame(bool isKeyFrame, byte[] frameData, int startIndex, int count)
		{
			int stride = Width * 4;
			if (count < stride * Height)
				throw new ArgumentException("Frame data is smaller than width * height * 4 bytes.", nameof(count));

			byte[] pixels = frameData;
			if (startIndex != 0)
			{
				pixels = new byte[stride * Height];
				Buffer.BlockCopy(frameData, startIndex, pixels, 0, pixels.Length);
			}
			var source = BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Bgr32, null, pixels, stride);
			var encoder = new JpegBitmapEncoder { QualityLevel = quality };
			encoder.Frames.Add(BitmapFrame.Create(source));
			using (var ms = new MemoryStream())
			{
				encoder.Save(ms);
				Frames.Add(ms.ToArray());
			}
			KeyFrames.Add(isKeyFrame);
		}
	}

	public class AviWriter : IDisposable
	{
		private readonly string fileName;
		private readonly List<MJpegStream> streams = new List<MJpegStream>();
		private bool closed;

		public AviWriter(string fileName)
		{
			this.fileName = fileName;
			FramesPerSecond = 1;
		}

		public decimal FramesPerSecond { get; set; }
		public bool EmitIndex1 { get; set; }

		internal IAviVideoStream addStream(MJpegStream stream)
		{
			if (streams.Count > 0)
				throw new InvalidOperationException("Only one video stream is supported.");
			streams.Add(stream);
			return stream;
		}

		public void Close()
		{
			if (closed)
				return;
			closed = true;
			using (var w = new BinaryWriter(File.Create(fileName)))
			{
				write(w);
			}
		}

		public void Dispose()
		{
			Close();
		}

		private static void fourCC(BinaryWriter w, string cc)
		{
			w.Write(Encoding.ASCII.GetBytes(cc));
		}

		// Opens a chunk or list and returns the position of its size field.
		private static long begin(BinaryWriter w, string id, string listType = null)
		{
			fourCC(w, id);
			long sizePos = w.BaseStream.Position;
			w.Write(0);
			if (listType != null)
				fourCC(w, listType);
			return sizePos;
		}

		private static void end(BinaryWriter w, long sizePos)
		{
			long endPos = w.BaseStream.Position;
			w.BaseStream.Position = sizePos;
			w.Write((int)(endPos - sizePos - 4));
			w.BaseStream.Position = endPos;
			if ((endPos & 1) != 0)
			{
				w.Write((byte)0);
			}
		}

		private void write(BinaryWriter w)
		{
			MJpegStream stream = streams.Count > 0 ? streams[0] : new MJpegStream(0, 0, 100);
			int frameCount = stream.Frames.Count;
			int maxFrame = 0;
			foreach (var f in stream.Frames)
				maxFrame = Math.Max(maxFrame, f.Length);
			// Frame rate as a rational number rate/scale.
			uint scale = 1000;
			uint rate = (uint)Math.Round(FramesPerSecond * scale);
			if (rate == 0) rate = scale;

			long riff = begin(w, "RIFF", "AVI ");
			long hdrl = begin(w, "LIST", "hdrl");
			long avih = begin(w, "avih");
			w.Write((int)Math.Round(1000000m / (FramesPerSecond > 0 ? FramesPerSecond : 1)));  // microseconds per frame
			w.Write(maxFrame * (int)Math.Ceiling(FramesPerSecond > 0 ? FramesPerSecond : 1)); // max bytes per second
			w.Write(0);                                     // padding granularity
			w.Write(EmitIndex1 ? 0x10 : 0);                 // AVIF_HASINDEX
			w.Write(frameCount);
			w.Write(0);                                     // initial frames
			w.Write(streams.Count);
			w.Write(maxFrame);                              // suggested buffer size
			w.Write(stream.Width);
			w.Write(stream.Height);
			w.Write(new byte[16]);                          // reserved
			end(w, avih);

			if (streams.Count > 0)
			{
				long strl = begin(w, "LIST", "strl");
				long strh = begin(w, "strh");
				fourCC(w, "vids");
				fourCC(w, SharpAvi.KnownFourCCs.MotionJpeg);
				w.Write(0);                                 // flags
				w.Write((short)0);                          // priority
				w.Write((short)0);                          // language
				w.Write(0);                                 // initial frames
				w.Write(scale);
				w.Write(rate);
				w.Write(0);                                 // start
				w.Write(frameCount);                        // length
				w.Write(maxFrame);                          // suggested buffer size
				w.Write(-1);                                // quality
				w.Write(0);                                 // sample size
				w.Write((short)0); w.Write((short)0);       // frame rectangle
				w.Write((short)stream.Width); w.Write((short)stream.Height);
				end(w, strh);
				long strf = begin(w, "strf");               // BITMAPINFOHEADER
				w.Write(40);
				w.Write(stream.Width);
				w.Write(stream.Height);
				w.Write((short)1);
				w.Write((short)24);
				fourCC(w, SharpAvi.KnownFourCCs.MotionJpeg);
				w.Write(stream.Width * stream.Height * 3);
				w.Write(0); w.Write(0); w.Write(0); w.Write(0);
				end(w, strf);
				end(w, strl);
			}
			end(w, hdrl);

			long movi = begin(w, "LIST", "movi");
			long moviData = movi + 4;                       // offsets in idx1 count from the 'movi' type field
			var offsets = new List<int>();
			foreach (var frame in stream.Frames)
			{
				offsets.Add((int)(w.BaseStream.Position - moviData));
				long chunk = begin(w, "00dc");
				w.Write(frame);
				end(w, chunk);
			}
			end(w, movi);

			if (EmitIndex1)
			{
				long idx1 = begin(w, "idx1");
				for (int i = 0; i < frameCount; i++)
				{
					fourCC(w, "00dc");
					w.Write(stream.KeyFrames[i] ? 0x10 : 0);    // AVIIF_KEYFRAME
					w.Write(offsets[i]);
					w.Write(stream.Frames[i].Length);
				}
				end(w, idx1);
			}
			end(w, riff);
		}
	}
}
