/*
 * Presents another observable property through a converter. Reads convert the base value forward,
 * and writes convert back and store into the base. The base's Changed event is relayed as this
 * object's own until Dispose detaches it.
 */
using System;
using System.Text;

namespace CALLEREX.DataBinding
{
    class ObservableMap<TBASE, TMAP> : IObservableProperty<TMAP>, IDisposable
    {
        private bool mDisposed;

        private IObservableProperty<TBASE> mBaseProperty;
        private IConverter<TBASE, TMAP> mConverter;

        public event EventHandler Changed;

        public TMAP Value
        {
            get { return mConverter.Convert(mBaseProperty.Value); }
            set { mBaseProperty.Value = mConverter.Convert(value); }
        }

        public ObservableMap(IObservableProperty<TBASE> baseProperty, IConverter<TBASE, TMAP> converter = null)
        {
            if (baseProperty == null) throw new ArgumentNullException("baseProperty");

            // Without an explicit converter, the shared per-pair default from Conversion is used,
            // which throws ArgumentException when T1's TypeConverter cannot handle the pair.
            mConverter = converter == null ? Conversion.GetDefaultConverter<TBASE, TMAP>() : converter;
            mBaseProperty = baseProperty;
            mBaseProperty.Changed += BaseProperty_Changed;
        }

        private void BaseProperty_Changed(object sender, EventArgs e)
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Dispose(bool disposing)
        {
            if(!mDisposed)
            {
                if(disposing)
                {
                    // Removing the handler makes the base property drop its reference to this map,
                    // so no further Changed events are relayed.
                    mBaseProperty.Changed -= BaseProperty_Changed;
                }

                mDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
