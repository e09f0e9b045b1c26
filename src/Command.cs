/*
 * Holds two kind bytes and a payload packet. Clear resets all three so that one instance can be
 * reused.
 */
using UnityEngine;


public class Command
{
    public byte mainKind;                       //主协议   大于200   小于210
    public byte subKind;
    public Packet packet = new Packet();

    public Command()
    {

    }


	
    public void Clear()
    {
        mainKind = 0;
        subKind = 0;
        packet.Clear();
    }
}
