/*
 * Carries an event's string key, fixed at construction, and an optional byte array payload given
 * to the constructor or later through SetPayload; the array is stored by reference, not copied.
 */
using System;

public sealed class DataEventArgs : EventArgs
{
    private string key;
    private byte[] payload;

    public string GetKey()
    {
        return key;
    }

    public void SetPayload(byte[] data)
    {
        payload = data;
    }

    public byte[] GetPayload()
    {
        return payload;
    }

    public DataEventArgs(string eventKey)
    {
        key = eventKey;
    }

    public DataEventArgs(string eventKey, byte[] data)
    {
        key = eventKey;
        payload = data;
    }
}
