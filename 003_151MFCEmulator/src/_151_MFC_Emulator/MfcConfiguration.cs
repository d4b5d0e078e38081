/*
 * Models an MFC port layout as three groups (Input, InOut and Other), numbers their ports as
 * inputs and outputs, and can clone and compare layouts. SmartBuffer decodes this layout from
 * accumulated pipe bytes. ConfigurationHolder hands a decoded copy from one thread to another.
 */
using System;
using System.Collections.Generic;

namespace _151_MFC_Emulator
{
	public class MfcConfiguration : ICloneable
	{
		public Port.GroupConfiguration Input { get; private set; }
		public Port.GroupConfiguration InOut { get; private set; }
		public Port.GroupConfiguration Other { get; private set; }

		/// <summary>
		/// Every group counts as input; only InOut and Other count as output.
		/// </summary>
		public int TotalInputs { get { return Input.Count + InOut.Count + Other.Count; }  }
		public int TotalOutputs {  get { return InOut.Count + Other.Count; } }

		public MfcConfiguration()
		{
			Input = new Port.GroupConfiguration(0);
			InOut = new Port.GroupConfiguration(0);
			Other = new Port.GroupConfiguration(0);
			Groups = new Port.GroupConfiguration[] { Input, InOut, Other };
		}

		public IEnumerable<Port.ConfigurationEx> GetInputs()
		{
			// IDs run on across groups: with 2 Input, 1 InOut and 1 Other port, the inputs get IDs
			// 0 and 1, then 2, then 3.
			int idx = 0;

			foreach (var cfg in Input.PortConfiguration)
				yield return new Port.ConfigurationEx(cfg, idx++);

			foreach (var cfg in InOut.PortConfiguration)
				yield return new Port.ConfigurationEx(cfg, idx++);

			foreach (var cfg in Other.PortConfiguration)
				yield return new Port.ConfigurationEx(cfg, idx++);
		}

		public IEnumerable<Port.ConfigurationEx> GetOutputs()
		{
			// Output IDs restart at 0 with InOut, so with 1 InOut and 1 Other port, the outputs
			// get IDs 0 and 1.
			int idx = 0;

			foreach (var cfg in InOut.PortConfiguration)
				yield return new Port.ConfigurationEx(cfg, idx++);

			foreach (var cfg in Other.PortConfiguration)
				yield return new Port.ConfigurationEx(cfg, idx++);
		}

		public object Clone()
		{
			var cfg = new MfcConfiguration() { Input = (Port.GroupConfiguration)this.Input.Clone(), InOut = (Port.GroupConfiguration)this.InOut.Clone(), Other = (Port.GroupConfiguration)this.Other.Clone() };
			// The initializer swapped in new groups after the constructor built Groups. Without
			// rebuilding it, Groups would point to the constructor's empty groups, and decoding
			// into the clone would not reach its public groups.
			cfg.Groups = new Port.GroupConfiguration[] { cfg.Input, cfg.InOut, cfg.Other };
			return cfg;
		}

		/// <summary>
		/// Compares only the port count of each group; names and states are ignored.
		/// </summary>
		public bool IsSameStructure(MfcConfiguration cfg) => Input.IsSameStructure(cfg.Input) && InOut.IsSameStructure(cfg.InOut) && Other.IsSameStructure(cfg.Other);

		/// <summary>
		/// The default name arrays are empty, so the default layout has zero ports in every group.
		/// </summary>
		public static MfcConfiguration DefaultConfiguration()
		{
			var mfc = new MfcConfiguration();
			mfc.Input.Count = Default.InputPorts.Count;
			mfc.InOut.Count = Default.InOutPorts.Count;
			mfc.Other.Count = Default.OtherPorts.Count;

			for (int idx = 0; idx < mfc.Input.Count; ++idx)
				mfc.Input.PortConfiguration[idx].Name = Default.InputPorts.Names[idx];

			for (int idx = 0; idx < mfc.InOut.Count; ++idx)
				mfc.InOut.PortConfiguration[idx].Name = Default.InOutPorts.Names[idx];

			for (int idx = 0; idx < mfc.Other.Count; ++idx)
				mfc.Other.PortConfiguration[idx].Name = Default.OtherPorts.Names[idx];

			return mfc;
		}

		private Port.GroupConfiguration[] Groups { get; set; }

		private class Default
		{
			public class InputPorts
			{
				public static readonly string[] Names = new string[0];
				public static readonly int Count = Names.Length;
			}

			public class InOutPorts
			{
				public static readonly string[] Names = new string[0];
				public static readonly int Count = Names.Length;
			}

			public class OtherPorts
			{
				public static readonly string[] Names = new string[0];
				public static readonly int Count = Names.Length;
			}
		}

		/// <summary>
		/// Accumulates raw bytes and decodes one configuration from the start. The format is, for
		/// each of the three groups, a count byte, then for each port a state byte, a name-length
		/// byte and that many code-page-1251 name bytes. For example, 01 01 03 'A' 'B' 'C' 00 00
		/// gives one Input port, InputActive, named "ABC", and empty InOut and Other groups,
		/// consuming 8 bytes.
		/// </summary>
		public class SmartBuffer
		{
			public SmartBuffer(int bufferSize)
			{
				mData = new byte[bufferSize];
			}

			public void Add(byte[] source, int srcOffset, int count)
			{
				// The caller must keep count within FreeBytes; otherwise BlockCopy throws.
				Buffer.BlockCopy(source, srcOffset, mData, mSize, count);
				mSize += count;
			}

			/// <summary>
			/// cfg is filled in place while decoding, so after a false return it holds a partly
			/// decoded layout, while the buffer is left untouched. missingBytes is 1 when a fixed
			/// byte is absent and the exact shortfall when a name is incomplete.
			/// </summary>
			public bool TryExtractConfiguration(ref MfcConfiguration cfg, out int missingBytes)
			{
				if (cfg == null)
					cfg = new MfcConfiguration();

				missingBytes = 0;

				// Input/InOut/Other
				int srcOffset = 0;
				for (int grpIdx = 0; grpIdx < cfg.Groups.Length; ++grpIdx)
				{
					if (srcOffset >= mSize)
					{
						missingBytes = 1;
						return false;
					}

					byte cfgPortsCount = mData[srcOffset++];
					// Setting a different count recreates that group's ports with default values;
					// setting the same count keeps the existing ones.
					cfg.Groups[grpIdx].Count = cfgPortsCount;
					for (int cfgPortIdx = 0; cfgPortIdx < cfgPortsCount; ++cfgPortIdx)
					{
						if (srcOffset >= mSize)
						{
							missingBytes = 1;
							return false;
						}

						cfg.Groups[grpIdx].PortConfiguration[cfgPortIdx].State = (Port.State)mData[srcOffset++];

						if (srcOffset >= mSize)
						{
							missingBytes = 1;
							return false;
						}

						var cfgPortNameLen = mData[srcOffset++];
						// A zero length leaves Name unchanged, so a name from an earlier decode
						// into the same object survives when the group's count did not change.
						if (cfgPortNameLen > 0)
						{
							int freeBytes = mSize - srcOffset;
							if (freeBytes < cfgPortNameLen)
							{
								missingBytes = cfgPortNameLen - freeBytes;
								return false;
							}

							cfg.Groups[grpIdx].PortConfiguration[cfgPortIdx].Name = _151_MFC_Emulator.Encoder.Default.GetString(mData, srcOffset, cfgPortNameLen);
							srcOffset += cfgPortNameLen;
						}
					}
				}

				// Drops the consumed bytes, so the next message starts at offset 0.
				__RemoveAtBegin(srcOffset);
				return true;
			}

			public void Reset() => mSize = 0;

			public bool IsEmpty => mSize == 0;

			private void __RemoveAtBegin(int count)
			{
				int remainingSize = mSize - count;

				Buffer.BlockCopy(mData, /*srcOffset*/count, mData, /*dstOffset*/0, /*length*/remainingSize);
				mSize = remainingSize;
			}
			public int Capacity => mData.Length;
			public int Size => mSize;
			public int FreeBytes => Capacity - Size;

			private byte[] mData;
			private int mSize;
		}

		/// <summary>
		/// A single-slot handoff between threads. Set stores a clone of a non-null configuration
		/// and signals. WaitForConfiguration takes a clone and empties the slot, so each stored
		/// configuration is delivered once, and an unread one is replaced by the next Set.
		/// </summary>
		public class ConfigurationHolder
		{
			private MfcConfiguration mCfg;

			public void Set(MfcConfiguration cfg)
			{
				lock (mDataCS)
				{
					if (cfg != null)
					{
						mCfg = (MfcConfiguration)cfg.Clone();
						mEvent.Set();
					}
				}
			}
			
			public bool WaitForConfiguration(out MfcConfiguration cfg, int timeout_ms)
			{
				cfg = null;

				// The wait's result is not used; the slot itself decides the return, so a timeout
				// with a stored configuration still succeeds.
				mEvent.WaitOne(timeout_ms);
				lock (mDataCS)
				{
					if (mCfg == null)
						return false;

					cfg = (MfcConfiguration)mCfg.Clone();
					mCfg = null;
					return true;
				}
			}

			public void Reset()
			{
				lock (mDataCS)
				{
					mCfg = null;
					mEvent.Reset();
				}
			}

			~ConfigurationHolder() => mEvent?.Dispose();

			private void __DisposeEventHandle()
			{
				if (mEvent == null)
					return;
				
				mEvent.Close();
				mEvent.Dispose();
				mEvent = null;
			}

			private object mCloseCS = new object();
			private object mDataCS = new object();
			private System.Threading.AutoResetEvent mEvent = new System.Threading.AutoResetEvent(false);
		}
	}
}
