using System;
using System.IO;
using System.Text;
using UnityEngine;
namespace RentaLia.BI
{
	// A first-in first-out queue of text records kept in a stream (a file or a buffer):
	// [long offset of the first unread record] then records, each [int byte length][UTF-8 bytes].
	// Removing a record moves the offset, which is written to the header, so a file queue resumes
	// where it stopped; when a new record would pass maxSize, read records are dropped (shrink).
	// Every member locks on name, as the subclasses' shrink does.
	internal abstract class MetricsQueue
	{
		protected const long BASE_EMPTY_OFFSET = sizeof(long);
		private const int LENGTH_SIZE = sizeof(int);

		protected readonly string name;
		protected readonly long maxSize;
		protected long currentSize;
		protected long currentOffset;

		protected MetricsQueue(string name, long maxSize)
		{
			this.name = name;
			this.maxSize = maxSize;
			currentSize = BASE_EMPTY_OFFSET;
			currentOffset = BASE_EMPTY_OFFSET;
		}

		// A new stream positioned at the start (the caller disposes it).
		protected abstract Stream ReadStream { get; }
		// A new writable stream positioned at the end of the records (the caller disposes it).
		protected abstract Stream WriteStream { get; }
		// Moves the unread records to BASE_EMPTY_OFFSET; currentOffset becomes BASE_EMPTY_OFFSET.
		protected abstract void shrink();

		public bool IsEmpty
		{
			get
			{
				lock (name)
				{
					return currentOffset >= currentSize;
				}
			}
		}

		public void Enqueue(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			long recordSize = LENGTH_SIZE + bytes.Length;
			lock (name)
			{
				if (currentSize + recordSize > maxSize && currentOffset > BASE_EMPTY_OFFSET)
				{
					shrink();
				}
				if (currentSize + recordSize > maxSize)
				{
					throw new MetricsException(string.Format("Metrics queue {0} is full: {1} of {2} bytes used, a record needs {3}", name, currentSize, maxSize, recordSize));
				}
				using (BinaryWriter writer = new BinaryWriter(WriteStream))
				{
					writer.BaseStream.Seek(currentSize, SeekOrigin.Begin);
					writer.Write(bytes.Length);
					writer.Write(bytes);
				}
				currentSize += recordSize;
			}
		}

		// The oldest unread record, if any; it stays until Remove.
		public bool TryPeek(out MetricsQueuePeekResult result)
		{
			result = new MetricsQueuePeekResult(0, null);
			lock (name)
			{
				if (currentOffset >= currentSize)
				{
					return false;
				}
				int length = -1;
				byte[] bytes = null;
				using (BinaryReader reader = new BinaryReader(ReadStream))
				{
					if (currentOffset >= BASE_EMPTY_OFFSET && currentSize - currentOffset >= LENGTH_SIZE && currentOffset + LENGTH_SIZE <= reader.BaseStream.Length)
					{
						reader.BaseStream.Seek(currentOffset, SeekOrigin.Begin);
						length = reader.ReadInt32();
						if (length >= 0 && length <= currentSize - currentOffset - LENGTH_SIZE)
						{
							bytes = reader.ReadBytes(length);
						}
					}
				}
				if (bytes == null || bytes.Length != length)
				{
					// A record cut short (the program stopped while writing it) or a broken header: the rest can't be read.
					Debug.LogWarning(string.Format("Metrics queue {0}: unreadable record at {1}, dropping {2} bytes", name, currentOffset, currentSize - currentOffset));
					currentOffset = currentSize;
					writeOffset();
					return false;
				}
				result = new MetricsQueuePeekResult(LENGTH_SIZE + length, Encoding.UTF8.GetString(bytes));
				return true;
			}
		}

		// Removes the oldest record, which peeked was read from.
		public void Remove(MetricsQueuePeekResult peeked)
		{
			lock (name)
			{
				if (peeked.fileBytesRead <= 0 || currentOffset + peeked.fileBytesRead > currentSize)
				{
					throw new MetricsException(string.Format("Metrics queue {0}: no record of {1} bytes to remove", name, peeked.fileBytesRead));
				}
				currentOffset += peeked.fileBytesRead;
				writeOffset();
			}
		}

		private void writeOffset()
		{
			using (BinaryWriter writer = new BinaryWriter(WriteStream))
			{
				writer.BaseStream.Seek(0, SeekOrigin.Begin);
				writer.Write(currentOffset);
			}
		}
	}
}
