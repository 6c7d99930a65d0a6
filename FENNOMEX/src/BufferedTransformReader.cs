/*
 * Reads a stream through a fixed-size buffer and, once SetTransform supplies an ICryptoTransform,
 * runs each filled block through it into a separate output array. FillBuffer refills both arrays
 * and resets remaining, the one cursor shared by every read method and FlushTo. Raw reads index
 * buffer back from bufferedCount, and transformed reads index output back from transformedCount.
 * The integer helpers build little-endian values from ReadByte.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;

public sealed class BufferedTransformReader
{
	private int bufferedCount;

	private byte[] buffer;

	private int transformedCount;

	private byte[] output;

	private byte[] transformBuffer;

	private int remaining;

	private ICryptoTransform transform;

	private Stream stream;

	public BufferedTransformReader(Stream stream)
		: this(stream, 4096)
	{
	}

	public BufferedTransformReader(Stream stream, int bufferSize)
	{
		this.stream = stream;
		if (bufferSize < 1024)
		{
			bufferSize = 1024;
		}
		// Sizes under 1024 are raised to 1024. Output aliases buffer until a transform is set, so
		// untransformed data needs no copy.
		buffer = new byte[bufferSize];
		output = buffer;
	}

	public int GetBufferedCount()
	{
		return bufferedCount;
	}

	public byte[] GetBuffer()
	{
		return buffer;
	}

	public int GetTransformedCount()
	{
		return transformedCount;
	}

	public byte[] GetOutput()
	{
		return output;
	}

	public int GetRemaining()
	{
		return remaining;
	}

	public void SetRemaining(int remaining)
	{
		this.remaining = remaining;
	}

	public void FlushTo(Inflater sink)
	{
		if (remaining > 0)
		{
			// Unread bytes are the tail of output, starting at transformedCount - remaining. The
			// Inflater gets all of them and the cursor drops to zero.
			sink.SetInput(output, transformedCount - remaining, remaining);
			remaining = 0;
		}
	}

	public void FillBuffer()
	{
		bufferedCount = 0;
		int free = buffer.Length;
		while (free > 0)
		{
			int read = stream.Read(buffer, bufferedCount, free);
			if (read <= 0)
			{
				break;
			}
			bufferedCount += read;
			free -= read;
		}
		if (transform != null)
		{
			// The whole block is transformed into output at offset 0, and remaining follows the
			// count TransformBlock reports.
			transformedCount = transform.TransformBlock(buffer, 0, bufferedCount, output, 0);
		}
		else
		{
			transformedCount = bufferedCount;
		}
		remaining = transformedCount;
	}

	public int Read(byte[] destination)
	{
		return Read(destination, 0, destination.Length);
	}

	public int Read(byte[] dst, int dstOffset, int count)
	{
		if (count < 0)
		{
			throw new ArgumentOutOfRangeException(LocalizedText.DecodeString(184325044));
		}
		int offset = dstOffset;
		int left = count;
		while (left > 0)
		{
			if (remaining <= 0)
			{
				FillBuffer();
				// An exhausted stream makes this return 0, even when earlier passes already copied
				// some bytes.
				if (remaining <= 0)
				{
					return 0;
				}
			}
			int chunk = Math.Min(left, remaining);
			// This copies from buffer, not output, so it yields untransformed bytes even while a
			// transform is set.
			Array.Copy(buffer, bufferedCount - remaining, dst, offset, chunk);
			offset += chunk;
			left -= chunk;
			remaining -= chunk;
		}
		return count;
	}

	public int ReadTransformed(byte[] dst, int dstOffset, int count)
	{
		if (count < 0)
		{
			throw new ArgumentOutOfRangeException(LocalizedText.DecodeString(184325044));
		}
		int offset = dstOffset;
		int left = count;
		while (left > 0)
		{
			if (remaining <= 0)
			{
				FillBuffer();
				if (remaining <= 0)
				{
					return 0;
				}
			}
			int chunk = Math.Min(left, remaining);
			Array.Copy(output, transformedCount - remaining, dst, offset, chunk);
			offset += chunk;
			left -= chunk;
			remaining -= chunk;
		}
		return count;
	}

	public int ReadByte()
	{
		if (remaining <= 0)
		{
			FillBuffer();
			if (remaining <= 0)
			{
				throw new ZipException(LocalizedText.DecodeString(184350014));
			}
		}
		byte result = buffer[bufferedCount - remaining];
		remaining--;
		return result;
	}

	public int ReadUInt16()
	{
		// Operands evaluate left to right, so the first byte is the low one: 0x34 then 0x12 gives
		// 0x1234.
		return ReadByte() | (ReadByte() << 8);
	}

	public int ReadInt32()
	{
		return ReadUInt16() | (ReadUInt16() << 16);
	}

	public long ReadInt64()
	{
		// The uint cast stops the low half from sign-extending. A low half of -1 adds 0xFFFFFFFF
		// rather than setting all 64 bits.
		return (uint)ReadInt32() | ((long)ReadInt32() << 32);
	}

	public void SetTransform(ICryptoTransform transform)
	{
		this.transform = transform;
		if (this.transform != null)
		{
			// The transform gets its own output array so it never writes over the input it reads.
			// The array is allocated once and then reused.
			if (buffer == output)
			{
				if (transformBuffer == null)
				{
					transformBuffer = new byte[buffer.Length];
				}
				output = transformBuffer;
			}
			transformedCount = bufferedCount;
			if (remaining > 0)
			{
				// Unread buffered bytes are transformed at the same offsets, so transformedCount -
				// remaining still points at them in output.
				this.transform.TransformBlock(buffer, bufferedCount - remaining, remaining, output, bufferedCount - remaining);
			}
		}
		else
		{
			output = buffer;
			transformedCount = bufferedCount;
		}
	}
}
