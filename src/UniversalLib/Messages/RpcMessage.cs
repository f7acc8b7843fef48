using System;
using System.Collections.Generic;

namespace UniversalLib.Messages
{
    /// <summary>
    /// What goes between the device and the server in one request: the device's calls one way,
    /// the responses to them the other, with who sends and when.
    /// </summary>
    [Serializable]
    public class RpcMessage
    {
        public enum Platform
        {
            iOS,
            Android
        }

        [Serializable]
        public class RpcResponse
        {
            public string CallID;
            public CallResult Result = new CallResult();
        }

        [Serializable]
        public class CallResult
        {
            public object Arg;
        }

        public List<RpcCall> RpcCalls = new List<RpcCall>();
        public List<RpcResponse> RpcResponses = new List<RpcResponse>();

        public DateTime CurrentLocalTime;
        public DateTime CurrentTimeUtc;

        public string DeviceId;
        public string GoogleId;
        public string FacebookId;
        public string BundleVersion;
        public Platform DevicePlatform;
    }
}
