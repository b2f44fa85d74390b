// Stand-in for the handheld's camera (HandHeldProducts.Embedded.Camera), a device this machine
// lacks. Only the members that MesonCE calls. Every call but Connect and Dispose throws a
// CameraException while the camera is not connected; SnapPicture writes a blank JPEG.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace HandHeldProducts.Embedded.Camera
{
    public enum CameraProperty
    {
        Color,
        Illumination
    }

    public enum PropertyMode
    {
        Current
    }

    public enum JPGQuality
    {
        Medium
    }

    public class CameraException : Exception
    {
        public CameraException(string sMessage)
            : base(sMessage)
        {
        }
    }

    public class CameraAssembly : IDisposable
    {
        public delegate void StillImageCallback(IntPtr pData, long len, int height, int width, int stride);

        public class CameraEventArgs : EventArgs
        {
            public int TaskCode;
        }

        public delegate void CameraEventHandler(object sender, CameraEventArgs e);

        public event CameraEventHandler CameraEvent;

        private const int iWidth = 640;
        private const int iHeight = 480;
        private bool bConnected = false;
        private Dictionary<CameraProperty, int[]> dProperties = new Dictionary<CameraProperty, int[]>();

        private void CheckConnected()
        {
            if (!bConnected)
            {
                throw new CameraException("The camera is not connected.");
            }
        }

        /// <summary>
        /// Ignores its arguments here, so no preview is drawn and no callback or CameraEvent is
        /// raised.
        /// </summary>
        public void Connect(IntPtr hPreviewWindow, StillImageCallback oStillImageCallback, CameraEventHandler oCameraEvent)
        {
            bConnected = true;
        }

        public void Disconnect()
        {
            CheckConnected();
            bConnected = false;
        }

        public void GetCameraID(out long lCameraID)
        {
            CheckConnected();
            lCameraID = 1;
        }

        public void SetProperty(CameraProperty eProperty, int iValue, PropertyMode eMode)
        {
            CheckConnected();
            dProperties[eProperty] = new int[] { iValue, (int)eMode };
        }

        public void GetProperty(CameraProperty eProperty, out int iValue, out int iMode)
        {
            CheckConnected();
            int[] iStored;
            dProperties.TryGetValue(eProperty, out iStored);
            iValue = iStored == null ? 0 : iStored[0];
            iMode = iStored == null ? 0 : iStored[1];
        }

        public void StartPreview()
        {
            CheckConnected();
        }

        public void StopPreview()
        {
            CheckConnected();
        }

        public void GetResolutionDimensions(out int iOutHeight, out int iOutWidth, int iResolution)
        {
            CheckConnected();
            iOutHeight = iHeight;
            iOutWidth = iWidth;
        }

        /// <summary>
        /// Saves a blank 640 by 480 JPEG, not a picture from the camera.
        /// </summary>
        public void SnapPicture(string sFile, JPGQuality eQuality)
        {
            CheckConnected();
            using (Bitmap oImage = new Bitmap(iWidth, iHeight))
            {
                oImage.Save(sFile, ImageFormat.Jpeg);
            }
        }

        public void Dispose()
        {
            bConnected = false;
        }
    }
}
