// Stand-in for the handheld's barcode decoder (HandHeldProducts.Embedded.Decoding), a device this
// machine lacks. Only the members that MesonCE calls. Each ScanBarcode takes the next line of the
// text file named by the environment variable MESONCE_SCAN_FILE (one barcode a line, used in
// order) and raises DecodeEvent with it; with no line left, or no file, the scan times out. Once
// disposed, it cannot be connected again.
using System;
using System.IO;
using HandHeldProducts.Embedded.Hardware;

namespace HandHeldProducts.Embedded.Decoding
{
    public class SymbologyConfigurator
    {
        public enum Symbologies
        {
            Code128Ean128
        }
    }

    public class DecodeException : Exception
    {
        private DecodeAssembly.ResultCodes eResultCode;

        public DecodeException(DecodeAssembly.ResultCodes eResultCode, string sMessage)
            : base(sMessage)
        {
            this.eResultCode = eResultCode;
        }

        public DecodeAssembly.ResultCodes ResultCode
        {
            get { return eResultCode; }
        }
    }

    public class DecodeAssembly : IDisposable
    {
        public enum ResultCodes
        {
            SuccessNotification,
            TaskCancelled,
            Cancelled
        }

        public class DecodeEventArgs : EventArgs
        {
            private ResultCodes eResultCode;
            private string sMessage;
            private DecodeException oDecodeException;

            public DecodeEventArgs(ResultCodes eResultCode, string sMessage, DecodeException oDecodeException)
            {
                this.eResultCode = eResultCode;
                this.sMessage = sMessage;
                this.oDecodeException = oDecodeException;
            }

            public ResultCodes ResultCode
            {
                get { return eResultCode; }
            }

            public string Message
            {
                get { return sMessage; }
            }

            public DecodeException DecodeException
            {
                get { return oDecodeException; }
            }

            public Exception Exception
            {
                get { return oDecodeException; }
            }
        }

        public delegate void DecodeEventHandler(object sender, DecodeEventArgs e);

        public event DecodeEventHandler DecodeEvent;

        private bool bConnected = true;
        private bool bDisposed = false;
        private int iNextLine = 0;
        private Sound oSound = new Sound();

        public Sound Sound
        {
            get { return oSound; }
        }

        /// <summary>
        /// Does nothing here, so every scan-file line decodes whatever is enabled; the library
        /// decodes only enabled symbologies.
        /// </summary>
        public void EnableSymbology(SymbologyConfigurator.Symbologies eSymbology, bool bEnable)
        {
        }

        public void ScanBarcode()
        {
            if (!bConnected)
            {
                throw new InvalidOperationException("The decoder is not connected.");
            }
            string sFile = Environment.GetEnvironmentVariable("MESONCE_SCAN_FILE");
            string[] sLines = (sFile != null && File.Exists(sFile)) ? File.ReadAllLines(sFile) : new string[0];
            DecodeEventArgs e;
            if (iNextLine < sLines.Length)
            {
                e = new DecodeEventArgs(ResultCodes.SuccessNotification, sLines[iNextLine++], null);
            }
            else
            {
                e = new DecodeEventArgs(ResultCodes.TaskCancelled, "",
                    new DecodeException(ResultCodes.TaskCancelled, "The scan timed out."));
            }
            if (DecodeEvent != null)
            {
                DecodeEvent(this, e);
            }
        }

        public void CancelScanBarcode()
        {
        }

        public void Connect()
        {
            if (bDisposed)
            {
                throw new ObjectDisposedException("DecodeAssembly");
            }
            bConnected = true;
        }

        public void Disconnect()
        {
            bConnected = false;
        }

        public void Dispose()
        {
            bDisposed = true;
            bConnected = false;
        }
    }
}
