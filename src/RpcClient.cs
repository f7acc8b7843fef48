/*
 * Batches remote procedure calls into one RpcMessage and posts it to a server URL through a
 * coroutine hosted on InGameData.Instance. AddRpcCall buffers calls and can also persist them in
 * encrypted player prefs. FlushRpcBuffer merges the persisted calls in, sends the batch, then
 * removes delivered calls from storage and answers callbacks by call ID. IsSendingMessage allows
 * one request in flight: later sends wait for it, and a flush is skipped while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;
using UniversalLib.Messages;

public class RpcClient
{
    /// <summary>
    /// Null until the first AddRpcCall and reset by each flush, so calls added later start a new
    /// batch.
    /// </summary>
    private RpcMessage _rpcMessage;
    /// <summary>
    /// Stored list of calls that stay persisted until a send that included them succeeds.
    /// </summary>
    private const string RpcCallsKey = "RpcClient.RpcCalls";
    private string _serverUrl;
    private const string LastRpcCallIDKey = "ServerController.LastSyncedRpcCallID";
    /// <summary>
    /// Callbacks keyed by RpcCall ID, kept only in memory.
    /// </summary>
    private Dictionary<string, Action<bool, object>> _callbacks = new Dictionary<string, Action<bool, object>>();

    public RpcClient(string serverUrl)
    {
        _serverUrl = serverUrl;
    }

    public bool IsSendingMessage { get; private set; }
    
    /// <summary>
    /// When the internet is unreachable the action gets null synchronously and no coroutine starts.
    /// </summary>
    private void SendMessage(RpcMessage message, Action<RpcMessage> recieveAction)
    {
        if (!ServerController.InternetReachable)
        {
            recieveAction(null);
            return;
        }

        InGameData.Instance.StartCoroutine(SendMessageCoroutine(message, recieveAction));
    }

    private IEnumerator SendMessageCoroutine([NotNull]RpcMessage message, [NotNull]Action<RpcMessage> receiveAction)
    {
        // Coroutines resume one at a time, so the first waiter to see the flag cleared sets it
        // again and the rest keep waiting.
        while (IsSendingMessage)
            yield return null;

        IsSendingMessage = true;

        // Polls each frame until GetUserIds returns true, holding the flag all the while.
        while (!SocialNetworkManager.Instance.GetUserIds(message))
            yield return null;

        // Rechecked because the waits above can span many frames.
        if (!ServerController.InternetReachable)
        {
            IsSendingMessage = false;
            receiveAction(null);
            yield break;
        }

        message.CurrentLocalTime = TimeUtility.Now;
        message.CurrentTimeUtc = TimeUtility.UtcNow;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
            message.DevicePlatform = RpcMessage.Platform.iOS;
        if (Application.platform == RuntimePlatform.Android)
            message.DevicePlatform = RpcMessage.Platform.Android;

        byte[] msgBytes = RpcMessageUtility.Serialize(message);

        WWW www = new WWW(_serverUrl, msgBytes);
        // Fifteen seconds of wall-clock time; a timeout is noticed up to a frame late, and the
        // unfinished request is then disposed.
        DateTime timeoutTime = DateTime.Now + TimeSpan.FromSeconds(15.0f);
        bool isTimeout = false;
        while (!www.isDone && !isTimeout)
        {
            if (timeoutTime < DateTime.Now)
            {
                isTimeout = true;
            }

            yield return null;
        }

        // An empty response body counts as a failure, like an error or a timeout.
        if (isTimeout || !string.IsNullOrEmpty(www.error) || www.bytes.Length == 0)
        {
            Debug.Log("ServerController.SendMessageCoroutine(): " + (isTimeout ? "timeout" : www.error));
            receiveAction(null);
        }
        else
        {
            RpcMessage receivedMessage = null;

            // A deserialization exception is logged and null is passed on, the same as a failed
            // request.
            try
            {
                receivedMessage = RpcMessageUtility.Deserialize(www.bytes);

                if (receivedMessage == null)
                    Debug.LogError("ServerController.SendMessageCoroutine(): receivedMessage == null");
            }
            catch (Exception e)
            {
                Debug.LogError("ServerController.SendMessageCoroutine(): " + e.Message + " " + ((e.InnerException != null) ? e.InnerException.Message : null));
            }

            // The action runs before the flag clears, so a FlushRpcBuffer called from inside it
            // returns without sending.
            receiveAction(receivedMessage);
        }

        www.Dispose();

        IsSendingMessage = false;
    }

    public void FlushRpcBuffer()
    {
        if (_rpcMessage == null || IsSendingMessage) 
            return;

        List<RpcCall> startCallRepo = EncryptedPlayerPrefs.GetOrCreateList<RpcCall>(RpcCallsKey);
        // A call added with addToRepository is both stored and buffered; removing it here and
        // prepending the stored list sends it once. With stored A and buffered A and B, the batch
        // becomes A, B.
        _rpcMessage.RpcCalls.RemoveAll(mc => startCallRepo.Exists(rc => rc.ID == mc.ID));
        _rpcMessage.RpcCalls = startCallRepo.Concat(_rpcMessage.RpcCalls).ToList();
        // Calls added while this request is in flight register on the fresh dictionary and wait
        // for the next flush.
        Dictionary<string, Action<bool, object>> previousCallbacks = _callbacks;
        _callbacks = new Dictionary<string, Action<bool, object>>();
        SendMessage(_rpcMessage, msg =>
        {
            if (msg != null)
            {
                // Storage is reread because calls may have been persisted during the request; only
                // the calls sent in this batch are removed.
                List<RpcCall> rpcRepo = EncryptedPlayerPrefs.GetOrCreateList<RpcCall>(RpcCallsKey);
                foreach (RpcCall rpcCall in startCallRepo)
                    rpcRepo.RemoveAll(c => c.ID == rpcCall.ID);
                EncryptedPlayerPrefs.SetObject(RpcCallsKey, rpcRepo);
                foreach (RpcMessage.RpcResponse response in msg.RpcResponses)
                {
                    Action<bool, object> callback;
                    if (previousCallbacks.TryGetValue(response.CallID, out callback))
                    {
                        callback(true, response.Result.Arg);
                        previousCallbacks.Remove(response.CallID);
                    }
                }
                // Callbacks with no matching response report failure.
                foreach (Action<bool, object> callback in previousCallbacks.Values)
                    callback(false, null);
            }
            else
                foreach (Action<bool, object> callback in previousCallbacks.Values)
                    callback(false, null);
        });
        // Cleared after the send starts; SendMessage may already have invoked the callback
        // synchronously.
        _rpcMessage = null;
    }

    public void AddRpcCall(string rpcName, bool addToRepository, object[] args = null, Action<bool, object> weakCallback = null, bool ignoreWeakCallbackError = false, bool dropSameCalls = false)
    {
        if (_rpcMessage == null)
            _rpcMessage = new RpcMessage();

        // Callbacks live only in memory, so a stored call resent after a restart has none.
        if (!ignoreWeakCallbackError)
        {
            if (addToRepository && weakCallback != null)
                Debug.LogError("ServerController.AddRpcCall: callback will not be called when RpcCall extracted from repository");
        }
        List<RpcCall> rpcRepo = addToRepository ? EncryptedPlayerPrefs.GetOrCreateList<RpcCall>(RpcCallsKey) : null;
        RpcCall newCall = new RpcCall(rpcName, null, args);
        // Persisted immediately, before any send is tried.
        if (addToRepository)
        {
            rpcRepo.Add(newCall);
            EncryptedPlayerPrefs.SetObject(RpcCallsKey, rpcRepo);
        }
        // Dropping by name and persisting don't combine, so dropping is switched off.
        if (dropSameCalls && addToRepository)
        {
            Debug.LogError("dropSameCalls && addToRepository");
            dropSameCalls = false;
        }
        // Earlier buffered calls with this name are removed, so only this latest one is sent.
        if (dropSameCalls)
            DropRpcCalls(rpcName);
        _rpcMessage.RpcCalls.Add(newCall);
        if (weakCallback != null)
            _callbacks[newCall.ID] = weakCallback;
    }

    /// <summary>
    /// Affects only the in-memory buffer; persisted calls with this name remain in storage.
    /// </summary>
    public void DropRpcCalls(string rpcName)
    {
        if (_rpcMessage == null)
            return;
        _rpcMessage.RpcCalls.RemoveAll(c => c.FunctionName == rpcName);
    }
}
