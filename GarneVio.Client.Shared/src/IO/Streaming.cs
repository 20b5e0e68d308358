/*
 * Copies bytes between streams in several ways: plain read/write loops, a loop that reports
 * progress through the shared Subject notifier, and CopyStreamData, which moves a region at
 * absolute positions and handles overlap when source and destination are the same stream.
 * TrimStreamStart calls CopyStreamData with one stream on both sides to shift the tail to offset 0
 * and then shortens the stream. Zipping and Subject are static, so all callers share one switch
 * and one notifier. Overloads without a size argument use DefaultBufferSize.
 */
namespace GarneVio.Client.Shared.IO
{
	using System;
	using System.IO;

	using GarneVio.Diagnostics.Interfaces;
	using GarneVio.Interfaces;

	public class Streaming
	{
		public static int DefaultBufferSize = 8096;

		public static bool Zipping = false;
		/// <summary>
		/// Receives "zipping-progress" with the input position from CopyStream while Zipping is
		/// set, and "bytes-copied" with the output length from CopyStreamLEGACY.
		/// </summary>
		public static INotifier Subject = new Subject(typeof(Streaming).ToString());

		public static void CopyStream(Stream inputStream, Stream outputStream)
		{
			CopyStream(inputStream, outputStream, DefaultBufferSize);
		}

		public static void CopyStreamSimple(Stream inputStream, Stream outputStream)
		{
			byte[] buffer = new byte[DefaultBufferSize];
			int count;
			while ((count = inputStream.Read(buffer, 0, buffer.Length)) > 0)
			{
				outputStream.Write(buffer, 0, count);
			}
		}

		/// <summary>Копирование потока данных</summary>
		/// <param name="inputStream">Входной поток</param>
		/// <param name="outputStream">Выходной поток</param>
		/// <param name="bufferSize">Размер буфера для копирования</param>
		public static void CopyStream(Stream inputStream, Stream outputStream, int bufferSize)
		{
			// The loop condition reads Position and Length, so the input must be seekable; the
			// loop actually ends at the break taken when Read returns 0.
			byte[] buffer = new byte[bufferSize];

			// Выполнить до тех пор, пока текущая позиция входного потока не будет равна его длине.
			while (inputStream.Position <= inputStream.Length)
			{
				int len;
				// Read and write failures are reported at Critical level with both streams and the
				// buffer size, then rethrown unchanged.
				try { len = inputStream.Read(buffer, 0, buffer.Length); }
				catch (Exception ex) { DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Critical, new object[] { inputStream, outputStream, bufferSize }, ex.Message); throw; }

				// Если достигнут конец входного потока, выйти из цикла
				if (len > 0)
				{
					// Записывает данные в выходной поток
					try { outputStream.Write(buffer, 0, len); }
					catch (Exception ex)
					{
						DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Critical, new object[] { inputStream, outputStream, bufferSize }, "error during write: " + ex.Message);
						throw;
					}

					// The value sent is the input position after each chunk, e.g. 8096 and then
					// 16192 when every Read fills the default buffer.
					if (Zipping)
					{
						Subject.Notify("zipping-progress", inputStream.Position);
					}
				}
				else
				{
					// Выталкивание данных, которые еще могут находиться в буфере записи
					outputStream.Flush();
					break;
				}
			}
		}

		/// <summary>Копирование потока данных</summary>
		/// <param name="inputStream">Входной поток</param>
		/// <param name="outputStream">Выходной поток</param>
		public static void CopyStreamLEGACY(Stream inputStream, Stream outputStream)
		{
			CopyStreamLEGACY(inputStream, outputStream, DefaultBufferSize);
		}

		/// <summary>Копирование потока данных</summary>
		/// <param name="inputStream">Входной поток</param>
		/// <param name="outputStream">Выходной поток</param>
		/// <param name="bufferSize">Размер буфера для копирования</param>
		public static void CopyStreamLEGACY(Stream inputStream, Stream outputStream, int bufferSize)
		{
			byte[] buffer = new byte[bufferSize];

			while (true)
			{
				int readByteCount = inputStream.Read(buffer, 0, buffer.Length);
				if (readByteCount <= 0) break;

				// Progress is sent only for inputs over 1000000 bytes, and only when the position
				// is an exact multiple of buffer.Length * 128, where the integer and
				// floating-point divisions give the same result; with the default 8096 buffer that
				// is every 1036288 bytes. The reported output length does not yet include the
				// chunk written just after.
				if (inputStream.Length > 1000000)
				{
					long wholeBlocks = inputStream.Position / (buffer.Length * 128);
					double currentPosition = inputStream.Position;
					double exactBlocks = currentPosition / (buffer.Length * 128);
					if (wholeBlocks == exactBlocks)
					{
						Subject.Notify("bytes-copied", outputStream.Length);
					}
				}
				outputStream.Write(buffer, 0, readByteCount);
			}
		}

		public static void CopyStreamData(Stream inputStream, Stream outputStream, long sourcePosition, long destinationPosition, long count)
		{
			CopyStreamData(inputStream, outputStream, sourcePosition, destinationPosition, count, DefaultBufferSize);
		}

		/// <summary>
		/// Copies count bytes from sourcePosition in the input to destinationPosition in the
		/// output, seeking both streams for every chunk; the output is extended first if the target
		/// range runs past its end, before count is checked.
		/// </summary>
		public static void CopyStreamData(Stream inputStream, Stream outputStream, long sourcePosition, long destinationPosition, long count, int bufferSize)
		{
			if (destinationPosition + count > outputStream.Length)
			{
				outputStream.SetLength(destinationPosition + count);
			}

			if (count <= 0)
			{
				return;
			}

			// Позиционирование осуществляется в соответствии с положением источника и назначения
			bool copyFromStart = sourcePosition > destinationPosition;

			// Позиция конца копируемого участка данных
			long sourceEndPosition = sourcePosition + count;

			// Смещение в потоке для записи данных
			long offset = destinationPosition - sourcePosition;

			bufferSize = (count > bufferSize) ? bufferSize : (int)count;
			byte[] buffer = new byte[bufferSize];

			// Copies front-to-back when the source lies after the destination and back-to-front
			// otherwise, so an overlapping move inside one stream does not overwrite source bytes
			// before they are read.
			long position = copyFromStart ? sourcePosition : sourceEndPosition - bufferSize;
			while (true)
			{
				inputStream.Position = position;
				inputStream.Read(buffer, 0, bufferSize);
				outputStream.Position = position + offset;
				outputStream.Write(buffer, 0, bufferSize);
				if (copyFromStart)
				{
					// Example: source 10, destination 0, count 20, buffer 8 copies chunks at 10
					// and 18, then shrinks the buffer to 4 for the chunk at 26 and stops at 30.
					position += bufferSize;
					if (position + bufferSize > sourceEndPosition)
					{
						if (position >= sourceEndPosition)
						{
							break;
						}
						bufferSize = (int)(sourceEndPosition - position);
					}
				}
				else
				{
					// Example: source 0, destination 5, count 20, buffer 8 copies chunks at 12 and
					// 4, then a 4-byte chunk at 0, and stops.
					position -= bufferSize;
					if (position < sourcePosition)
					{
						if (position + bufferSize <= sourcePosition)
						{
							break;
						}
						bufferSize = (int)(position + bufferSize - sourcePosition);
						position = sourcePosition;
					}
				}
			}
		}

		public static void TrimStreamStart(Stream stream)
		{
			TrimStreamStart(stream, DefaultBufferSize);
		}

		public static void TrimStreamStart(Stream stream, int bufferSize)
		{
			// The current position marks where the kept data begins.
			TrimStreamStart(stream, stream.Position, bufferSize);
		}
		public static void TrimStreamStart(Stream stream, long position, int bufferSize)
		{
			// Example: length 100 and position 30 move the last 70 bytes to offset 0, set the
			// length to 70 and rewind to 0.
			long copyLength = stream.Length - position;
			CopyStreamData(stream, stream, position, 0, copyLength, bufferSize);
			stream.SetLength(copyLength);
			stream.Position = 0;
		}
	}
}
