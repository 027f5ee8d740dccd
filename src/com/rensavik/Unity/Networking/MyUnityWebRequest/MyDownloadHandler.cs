using System;
using System.IO;
using UnityEngine.Networking;

namespace com.rensavik.Unity.Networking.MyUnityWebRequest
{
    /// <summary>
    /// Buffers the body and raises OnComplete once it has all arrived; SetData replaces what data returns.
    /// </summary>
    public class MyDownloadHandler : DownloadHandlerScript
    {
        private readonly MemoryStream received = new MemoryStream();
        private byte[] bytes;

        public event Action OnComplete;

        public void SetData(byte[] data) => bytes = data;

        protected override byte[] GetData() => bytes;

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            received.Write(data, 0, dataLength);
            return true;
        }

        protected override void CompleteContent()
        {
            bytes = received.ToArray();
            OnComplete?.Invoke();
        }
    }
}
