/*
 * Describes port configuration: a per-port State flag byte with a name that is never null, groups
 * that own an array of these ports, and a wrapper that pairs a port with an ID.
 */
using System;

namespace _151_MFC_Emulator
{
	public class Port
	{
		public enum State : byte { Inactive = 0x00, InputActive = 0x01, OutputActive = 0x02 }

		public class Configuration
		{
			public State State { get; set; }

			/// <summary>
			/// State is tested as flags; a decoded byte of 3 reports both input and output as
			/// active.
			/// </summary>
			public bool IsInputActive {  get { return (State & State.InputActive) == State.InputActive;  } }
			public bool IsOutputActive {  get { return (State & State.OutputActive) == State.OutputActive;  } }

			public string Name
			{
				get { return mName; }
				set { mName = value == null ? string.Empty : value; }
			}

			private string mName = string.Empty;
		}

		public class ConfigurationEx
		{
			public Configuration Configuration { get; private set; }
			public int ID { get; private set; }

			public ConfigurationEx(Configuration cfg, int id) { this.Configuration = cfg; this.ID = id; }
		}

		public class GroupConfiguration : ICloneable
		{
			public Configuration[] PortConfiguration { get; private set; }
			private int mCount = 0;

			public int Count
			{
				get { return mCount; }
				// Changing the count discards every existing port and creates fresh defaults;
				// setting the same value keeps them.
				set
				{
					if (value == mCount)
						return;

					__CreateItems(value);
				}
			}

			public GroupConfiguration(int count)
			{
				__CreateItems(count);
			}

			public object Clone()
			{
				// Copies state and name into new Configuration objects, so the clone shares no
				// port objects with the source.
				var groupCfg = new Port.GroupConfiguration(mCount);

				for (int port = 0; port < mCount; ++port)
				{
					groupCfg.PortConfiguration[port].State = this.PortConfiguration[port].State;
					groupCfg.PortConfiguration[port].Name = this.PortConfiguration[port].Name;
				}

				return groupCfg;
			}

			public bool IsSameStructure(GroupConfiguration groupCfg)
			{
				if (groupCfg == null)
					return false;

				if (this == groupCfg)
					return true;

				return Count == groupCfg.Count;
			}

			private void __CreateItems(int count)
			{
				PortConfiguration = new Port.Configuration[count];

				for (int idx = 0; idx < count; ++idx)
					PortConfiguration[idx] = new Port.Configuration();

				mCount = count;
			}
		}
	}
}
