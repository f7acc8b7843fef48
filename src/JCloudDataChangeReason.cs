using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Reasons for an external change to cloud key-value data: server change, initial sync, quota
/// violation or account change.
/// </summary>
public enum JCloudDataChangeReason {
	JCloudDataServerChange,
    JCloudDataInitialSyncChange,
    JCloudDataQuotaViolationChange,
    JCloudDataAccountChange
}

//
// Value types supported by iOS cloud documents.
//
public enum JCloudDataValueType
{
	JCloudDataNull = 0,
	JCloudDataInt = 1,
	JCloudDataFloat = 2,
	JCloudDataString = 3
}

//
// Possible changes of values in iOS cloud data.
//
public struct JCloudKeyValueChange
{
	public string Key;
	public JCloudDataValueType OldValueType;
	/// <summary>
	/// Values are boxed objects. Cast each one according to its matching ValueType field.
	/// </summary>
	public object OldValue;
	public JCloudDataValueType NewValueType;
	public object NewValue;
};

//
// Iinformation about iOS cloud data change.
//
public struct JCloudDataExternalChange
{
	public JCloudDataChangeReason Reason;
	public JCloudKeyValueChange[] ChangedKeyValues;
};
