/*
 * A bounded, thread-safe FIFO of strings. TryPush refuses a message once the count reaches the
 * capacity, and TryPop removes the oldest message or returns false when the queue is empty. Both
 * methods lock the same object.
 */
using System.Collections.Generic;

namespace _151_MFC_Emulator
{
	public class MessageQueue
	{
		public MessageQueue(int capacity)
		{
			mCapacity = capacity;
		}

		public bool TryPush(string message)
		{
			try
			{
				lock (mCS)
				{
					if (mQueue.Count >= mCapacity)
						return false;

					mQueue.Add(message);
					return true;
				}
			}
			catch { }
			return false;
		}

		public bool TryPop(out string message)
		{
			message = null;
			try
			{
				lock (mCS)
				{
					if (mQueue.Count > 0)
					{
						message = mQueue[0];
						mQueue.RemoveAt(0);
						return true;
					}
				}
			}
			catch { }
			return false;
		}

		private object mCS = new object();
		private int mCapacity;
		private List<string> mQueue = new List<string>();
	}
}
