/*
 * Plain serializable records exchanged through JsonUtility: credit history rows and a recharge
 * request. Amounts and timestamps are kept as strings.
 */
using System;
using UnityEngine;

#region CreditHistory
[Serializable]
public class CreditHistory
{
    public int ID;
    public string DeviceID;
    public string Amount;
    public string Created;
    public int Synced;
    public string CreditType;
    public string EmailID;
}
/// <summary>
/// Wraps the array in a field because JsonUtility serializes objects, not a bare top-level array.
/// </summary>
[Serializable]
public class CreditHistoryCollection
{
    public CreditHistory[] credits;
}
#endregion

#region Recharge
[Serializable]
public class Recharge
{
    public string DeviceID;
    public string Amount;
    public string MobileNo;
    public string EmailID;
    public string Operator;
}

#endregion
