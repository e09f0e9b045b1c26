/*
 * Attribute holding one integer length, set through its constructor.
 */
using System;
/// <summary>
/// 為了記錄Array的Count，要宣告此東西
/// </summary>


public class ArrayAttribute : System.Attribute
{
    public int length;

    public ArrayAttribute(int length)
    {
        this.length = length;
    }
}
