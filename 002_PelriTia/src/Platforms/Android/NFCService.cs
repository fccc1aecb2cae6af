/*
 * Turns NFC reader mode on and off for the current activity. While reader mode is on, the adapter
 * acts only as a tag reader, so card emulation can't answer a contactless terminal; discovered
 * tags are ignored.
 */
using Android.Nfc;
using Android.OS;
using PelriTia.Services;

namespace PelriTia.Platforms.Android
{
    public class NFCService : INFCService
    {
        public void BlockPayment()
        {
            try
            {
                var nfcAdapter = NfcAdapter.GetDefaultAdapter(Platform.AppContext);
                // Polling is limited to NfcA and SkipNdefCheck avoids reading tag contents. A
                // device with no NFC yields a null adapter, and nothing happens.
                nfcAdapter?.EnableReaderMode(Platform.CurrentActivity, new AdapterCallback(), NfcReaderFlags.NfcA | NfcReaderFlags.SkipNdefCheck, null);
            }
            catch (System.Exception)
            {
                // can throw exception if nfc unavailable
            }
        }

        public void UnblockPayment()
        {
            try
            {
                var nfcAdapter = NfcAdapter.GetDefaultAdapter(Platform.AppContext);
                nfcAdapter?.DisableReaderMode(Platform.CurrentActivity);
            }
            catch (System.Exception)
            {
                // can throw exception if nfc unavailable
            }
        }

        private class AdapterCallback : Java.Lang.Object, NfcAdapter.IReaderCallback
        {
            public void OnTagDiscovered(Tag tag) 
            { 
                //do nothing, no need to get tag id
            }
        }
    }
}
