/*
 * Sends text to one core input port, fixed at construction, through the CoreInterconnector and
 * blinks that port's input indicator after each write.
 */
using _151_MFC_Emulator.Controls;

namespace _151_MFC_Emulator
{
	public class CorePortWriter
	{
		public CorePortWriter(CoreInterconnector core, PortIndicatorsUI indicators, int inputPortID)
		{
			this.mInputPortID = inputPortID;

			mCore = core;
			mIndicators = indicators;
		}

		public void Write(string data)
		{
			mCore.SendMessage(mInputPortID, data);
			mIndicators.BlinkInput(mInputPortID);
		}

		private CoreInterconnector mCore;
		private PortIndicatorsUI mIndicators;
		private int mInputPortID;
	}
}
