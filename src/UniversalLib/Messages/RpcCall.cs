using System;

namespace UniversalLib.Messages
{
    /// <summary>
    /// One remote call: the server function and its arguments. The ID pairs the call with its
    /// response and tells a resent call from a new one.
    /// </summary>
    [Serializable]
    public class RpcCall
    {
        public string ID;
        public string FunctionName;
        public object[] Args;

        /// <summary>
        /// Without an id the call gets a new unique one.
        /// </summary>
        public RpcCall(string functionName, string id, object[] args)
        {
            FunctionName = functionName;
            ID = id ?? Guid.NewGuid().ToString();
            Args = args ?? new object[0];
        }
    }
}
