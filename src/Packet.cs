/*
 * Packet is a growable byte buffer with separate read and write cursors for building and parsing
 * binary data. Write calls append at writeIndex and grow the array through GetDataSize, while Read
 * calls consume from readIndex. Write(object) and Read<T> walk a value's public fields by
 * reflection, so both sides need the same types and field layout. MoveDataToHead compacts the
 * unread bytes so the same array can keep taking more data, and XOR masks bytes in place.
 */
using System;
using System.Text;
using System.Reflection;

using UnityEngine;

public class Packet
{
    const int TEMP_PACKET_SIZE = 16384;
    /// <summary>
    /// The unread bytes lie in data[readIndex..writeIndex). The array is null until the first write
    /// and only ever grows.
    /// </summary>
    byte[] data;
    int readIndex;
    int writeIndex;

    public int ReadIndex
    {
        get
        {
            return readIndex;
        }
    }

    /// <summary>
    /// Counts bytes written but not yet read. It is clamped at 0, so a read cursor pushed past
    /// writeIndex by MoveDataToHead(int) never gives a negative count.
    /// </summary>
    public int Length
    {
        get
        {
            return Mathf.Max(writeIndex - readIndex, 0);
        }
    }

    public Packet()
    {

    }

    /// <summary>
    /// A single shared instance. Its buffer and cursors are common to all users, and writes pile up
    /// until Clear is called.
    /// </summary>
    public static Packet sendPacket = new Packet();

    /// <summary>
    /// Ensures room for newSize bytes and adds slack so that small writes do not resize every time.
    /// newSize 20 grows the array to 52, newSize 64 to 128, and newSize 300 to 556. Array.Resize
    /// keeps the existing bytes and creates the array when data is null.
    /// </summary>
    void GetDataSize(int newSize)
    {
        if (data != null && data.Length >= newSize)
            return;

        int add;
        if (newSize < 64)
            add = 32;
        else if (newSize < 256)
            add = 64;
        else
            add = 256;

        Array.Resize(ref data, newSize + add);
    }

    /// <summary>
    /// Shifts the unread bytes down to index 0 so the buffer can be reused without growing. With
    /// readIndex 10 and writeIndex 30, it copies 20 bytes down and leaves readIndex 0 and
    /// writeIndex 20.
    /// </summary>
    public void MoveDataToHead()
    {
        if (data != null)
        {
            Array.Copy(data, readIndex, data, 0, writeIndex - readIndex);
            writeIndex -= readIndex;
        }
        else
        {
            writeIndex = 0;
        }
        readIndex = 0;
    }

    /// <summary>
    /// Marks usdsize bytes as consumed before compacting.
    /// </summary>
    public void MoveDataToHead(int usdsize)
    {
        readIndex += usdsize;
        MoveDataToHead();
    }

    /// <summary>
    /// Only the cursors reset. The array and its old bytes stay, so GetData still returns them.
    /// </summary>
    public void Clear()
    {
        readIndex = 0;
        writeIndex = 0;
    }

    #region STREAM BASIC TYPES

    private void WriteByte(byte value)
    {
        int size = sizeof(byte);
        GetDataSize(writeIndex + size);
        data[writeIndex] = value;
        writeIndex += size;
    }

    public byte ReadByte()
    {
        int size = sizeof(byte);
        byte value = 0;
        // A read past the written data returns 0 and leaves readIndex where it was; every
        // fixed-size read below does the same.
        if (readIndex + size <= writeIndex)
        {
            value = data[readIndex];
            readIndex += size;
        }
        return value;
    }

    /// <summary>
    /// The layout is a 4-byte little-endian length followed by the raw bytes, which is what
    /// ReadBytes expects. A null value throws at value.Length.
    /// </summary>
    public void WriteBytes(byte[] value)
    {
        WriteInt32(value.Length);
        int size = value.Length * sizeof(byte);
        GetDataSize(writeIndex + size);
        Buffer.BlockCopy(value, 0, data, writeIndex, size);
        writeIndex += size;
    }

    public byte[] ReadBytes()
    {
        int length = ReadInt32();
        // A negative or too-large length gives an empty array. The 4-byte prefix has already been
        // consumed, so readIndex stays past it.
        if (data == null || length < 0 || length > writeIndex - readIndex)
            return new byte[0];
        int size = length * sizeof(byte);
        byte[] value = new byte[length];
        Buffer.BlockCopy(data, readIndex, value, 0, size);
        readIndex += size;
        return value;
    }

    private void WriteSByte(sbyte value)
    {
        int size = sizeof(sbyte);
        GetDataSize(writeIndex + size);
        data[writeIndex] = (byte)value;
        writeIndex += size;
    }

    public sbyte ReadSByte()
    {
        int size = sizeof(sbyte);
        sbyte value = 0;
        if (readIndex + size <= writeIndex)
        {
            value = (sbyte)data[readIndex];
            readIndex += size;
        }
        return value;
    }

    /// <summary>
    /// Char, Single, Int64, UInt64 and Double go through BitConverter and so use the platform's
    /// byte order. The shift-based integer writers, by contrast, are always little-endian.
    /// </summary>
    private void WriteChar(char value)
    {
        int size = sizeof(char);
        GetDataSize(writeIndex + size);
        Array.Copy(BitConverter.GetBytes(value), 0, data, writeIndex, size);
        writeIndex += size;
    }

    public char ReadChar()
    {
        int size = sizeof(char);
        char value = '\0';
        if (readIndex + size <= writeIndex)
        {
            value = BitConverter.ToChar(data, readIndex);
            readIndex += size;
        }
        return value;
    }

    private void WriteBoolean(bool value)
    {
        int size = sizeof(bool);
        GetDataSize(writeIndex + size);
        if (value)
        {
            data[writeIndex] = 0x01;
        }
        else
        {
            data[writeIndex] = 0x00;
        }
        writeIndex += size;
    }

    public bool ReadBoolean()
    {
        int size = sizeof(bool);
        bool value = false;
        if (readIndex + size <= writeIndex)
        {
            if (data[readIndex] != 0x00)
            {
                value = true;
            }
            else
            {
                value = false;
            }
            readIndex += size;
        }

        return value;
    }

    private void WriteUInt16(ushort value)
    {
        int size = sizeof(ushort);
        GetDataSize(writeIndex + size);
        // Low byte first: 0x1234 is stored as 34 12.
        data[writeIndex++] = (byte)(value & 0xFF);
        data[writeIndex++] = (byte)((value >> 8) & 0xFF);
    }

    public ushort ReadUInt16()
    {
        int size = sizeof(ushort);
        ushort value = 0;
        if (readIndex + size <= writeIndex)
        {
            value = (ushort)(data[readIndex] | data[readIndex + 1] << 8);
            readIndex += size;
        }
        return value;
    }

    private void WriteInt16(short value)
    {
        int size = sizeof(short);
        GetDataSize(writeIndex + size);
        data[writeIndex++] = (byte)(value & 0xFF);
        data[writeIndex++] = (byte)((value >> 8) & 0xFF);
    }

    public short ReadInt16()
    {
        int size = sizeof(short);
        short value = 0;
        if (readIndex + size <= writeIndex)
        {
            // The cast keeps the low 16 bits as a signed value, so bytes FF FF give -1.
            value = (short)(data[readIndex] | data[readIndex + 1] << 8);
            readIndex += size;
        }
        return value;
    }

    private void WriteUInt32(uint value)
    {
        int size = sizeof(uint);
        GetDataSize(writeIndex + size);
        data[writeIndex++] = (byte)(value & 0xFF);
        data[writeIndex++] = (byte)((value >> 8) & 0xFF);
        data[writeIndex++] = (byte)((value >> 16) & 0xFF);
        data[writeIndex++] = (byte)((value >> 24) & 0xFF);
    }

    public uint ReadUInt32()
    {
        int size = sizeof(uint);
        uint value = 0;
        if (readIndex + size <= writeIndex)
        {
            // The int result is reinterpreted as unsigned, so bytes FF FF FF FF give 4294967295.
            value = (uint)(data[readIndex] | data[readIndex + 1] << 8 | data[readIndex + 2] << 16 | data[readIndex + 3] << 24);
            readIndex += size;
        }
        return value;
    }

    private void WriteInt32(int value)
    {
        int size = sizeof(int);
        GetDataSize(writeIndex + size);
        data[writeIndex++] = (byte)(value & 0xFF);
        data[writeIndex++] = (byte)((value >> 8) & 0xFF);
        data[writeIndex++] = (byte)((value >> 16) & 0xFF);
        data[writeIndex++] = (byte)((value >> 24) & 0xFF);
    }

    public int ReadInt32()
    {
        int size = sizeof(int);
        int value = 0;
        if (readIndex + size <= writeIndex)
        {
            // Shifting the fourth byte left by 24 fills the sign bit, so bytes FF FF FF FF decode
            // as -1.
            value = data[readIndex] | data[readIndex + 1] << 8 | data[readIndex + 2] << 16 | data[readIndex + 3] << 24;
            readIndex += size;
        }
        return value;
    }

    private void WriteSingle(float value)
    {
        int size = sizeof(float);
        GetDataSize(writeIndex + size);
        Array.Copy(BitConverter.GetBytes(value), 0, data, writeIndex, size);
        writeIndex += size;
    }

    public float ReadSingle()
    {
        int size = sizeof(float);
        float value = 0.0f;
        if (readIndex + size <= writeIndex)
        {
            value = BitConverter.ToSingle(data, readIndex);
            readIndex += size;
        }
        return value;
    }

    private void WriteUInt64(ulong value)
    {
        int size = sizeof(ulong);
        GetDataSize(writeIndex + size);
        Array.Copy(BitConverter.GetBytes(value), 0, data, writeIndex, size);
        writeIndex += size;
    }

    public ulong ReadUInt64()
    {
        int size = sizeof(ulong);
        ulong value = 0;
        if (readIndex + size <= writeIndex)
        {
            value = BitConverter.ToUInt64(data, readIndex);
            readIndex += size;
        }
        return value;
    }

    private void WriteInt64(long value)
    {
        int size = sizeof(long);
        GetDataSize(writeIndex + size);
        Array.Copy(BitConverter.GetBytes(value), 0, data, writeIndex, size);
        writeIndex += size;
    }

    public long ReadInt64()
    {
        int size = sizeof(long);
        long value = 0;
        if (readIndex + size <= writeIndex)
        {
            value = BitConverter.ToInt64(data, readIndex);
            readIndex += size;
        }
        return value;
    }

    private void WriteDouble(double value)
    {
        int size = sizeof(double);
        GetDataSize(writeIndex + size);
        Array.Copy(BitConverter.GetBytes(value), 0, data, writeIndex, size);
        writeIndex += size;
    }

    public double ReadDouble()
    {
        int size = sizeof(double);
        double value = 0;
        if (readIndex + size <= writeIndex)
        {
            value = BitConverter.ToDouble(data, readIndex);
            readIndex += size;
        }
        return value;
    }

    /// <summary>
    /// Writes the count of UTF-16 units as a UInt16, then two bytes per unit in little-endian
    /// UTF-16: "AB" becomes 02 00 41 00 42 00.
    /// </summary>
    private void WriteString(string value)
    {
        WriteUInt16((ushort)value.Length);
        int size = value.Length * 2;
        GetDataSize(writeIndex + size);
        Array.Copy(Encoding.Unicode.GetBytes(value), 0, data, writeIndex, size);
        writeIndex += size;
    }

    public string ReadString()
    {
        // If fewer than size bytes remain, the result is empty, but the 2-byte count has already
        // been consumed.
        int size = ReadUInt16() * 2;
        string value = string.Empty;
        if (readIndex + size <= writeIndex)
        {
            value = Encoding.Unicode.GetString(data, readIndex, size);
            readIndex += size;
        }
        return value;
    }
    #endregion

    /// <summary>
    /// Picks the encoding from the value's runtime type code. Any other value is written as its
    /// public fields in GetFields order, recursing into each, so the reader must see the same field
    /// order. A null string or object field or element is written as NewValue of its type.
    /// </summary>
    public void Write(object value)
    {
        // IConvertible covers the primitive types, DateTime and string; other structs and classes
        // fall through to the field walk. A null value itself throws there at GetType.
        IConvertible convertible = value as IConvertible;
        if (convertible != null)
        {
            switch (convertible.GetTypeCode())
            {
                case TypeCode.Boolean:
                    WriteBoolean((bool)value);
                    break;
                case TypeCode.Char:
                    WriteChar((char)value);
                    break;
                case TypeCode.SByte:
                    WriteSByte((sbyte)value);
                    break;
                case TypeCode.Byte:
                    WriteByte((byte)value);
                    break;
                case TypeCode.Int16:
                    WriteInt16((short)value);
                    break;
                case TypeCode.UInt16:
                    WriteUInt16((ushort)value);
                    break;
                case TypeCode.Int32:
                    WriteInt32((int)value);
                    break;
                case TypeCode.UInt32:
                    WriteUInt32((uint)value);
                    break;
                case TypeCode.Int64:
                    WriteInt64((long)value);
                    break;
                case TypeCode.UInt64:
                    WriteUInt64((ulong)value);
                    break;
                case TypeCode.Single:
                    WriteSingle((float)value);
                    break;
                case TypeCode.Double:
                    WriteDouble((double)value);
                    break;
                case TypeCode.DateTime:
                    // DateTime travels as an OLE Automation date double, which Read turns back
                    // with FromOADate.
                    WriteDouble(((DateTime)value).ToOADate());
                    break;
                case TypeCode.String:
                    WriteString((string)value);
                    break;
                // Decimal and the other unlisted codes write no bytes, and Read likewise reads
                // none for them.
                default:
                    break;
            }
        }
        else
        {
            FieldInfo[] fields = value.GetType().GetFields();
            for (int i = 0; i < fields.Length; ++i)
            {
                // Arrays carry no length on the wire. Only the elements are written, and a null
                // array writes nothing, so the reader must already know the count.
                if (fields[i].FieldType.IsArray)
                {
                    Array array = (Array)fields[i].GetValue(value);
                    if (array != null)
                    {
                        for (int j = 0; j < array.Length; ++j)
                        {
                            Write(array.GetValue(j) ?? NewValue(fields[i].FieldType.GetElementType()));
                        }
                    }
                }
                else
                {
                    // IsLiteral skips const fields, which have no per-instance value to read back.
                    if (!fields[i].IsLiteral)
                        Write(fields[i].GetValue(value) ?? NewValue(fields[i].FieldType));
                }
            }
        }
    }

    /// <summary>
    /// Mirrors Write: the current value's runtime type decides what is decoded, and object fields
    /// are filled in place; a null field or element is first given NewValue of its type.
    /// </summary>
    void Read(ref object value)
    {
        IConvertible convertible = value as IConvertible;
        if (convertible != null)
        {
            switch (convertible.GetTypeCode())
            {
                case TypeCode.Boolean:
                    value = ReadBoolean();
                    break;
                case TypeCode.Char:
                    value = ReadChar();
                    break;
                case TypeCode.SByte:
                    value = ReadSByte();
                    break;
                case TypeCode.Byte:
                    value = ReadByte();
                    break;
                case TypeCode.Int16:
                    value = ReadInt16();
                    break;
                case TypeCode.UInt16:
                    value = ReadUInt16();
                    break;
                case TypeCode.Int32:
                    value = ReadInt32();
                    break;
                case TypeCode.UInt32:
                    value = ReadUInt32();
                    break;
                case TypeCode.Int64:
                    value = ReadInt64();
                    break;
                case TypeCode.UInt64:
                    value = ReadUInt64();
                    break;
                case TypeCode.Single:
                    value = ReadSingle();
                    break;
                case TypeCode.Double:
                    value = ReadDouble();
                    break;
                case TypeCode.DateTime:
                    value = DateTime.FromOADate(ReadDouble());
                    break;
                case TypeCode.String:
                    value = ReadString();
                    break;
                default:
                    break;
            }
        }
        else
        {
            FieldInfo[] fields = value.GetType().GetFields();
            for (int i = 0; i < fields.Length; ++i)
            {
                if (fields[i].FieldType.IsArray)
                {
                    Array array = (Array)fields[i].GetValue(value);
                    // A null array field is created only when it carries an ArrayAttribute, using
                    // that attribute's length. Without one the field stays null and nothing is
                    // read for it, which matches Write's null case.
                    if (array == null)
                    {
                        int length = 0;
                        object[] attrs = fields[i].GetCustomAttributes(false);
                        for (int j = 0; j < attrs.Length; ++j)
                        {
                            if (attrs[j].GetType() == typeof(ArrayAttribute))
                            {
                                length = ((ArrayAttribute)attrs[j]).length;
                                array = Array.CreateInstance(fields[i].FieldType.GetElementType(), length);
                                fields[i].SetValue(value, array);
                                break;
                            }
                        }
                    }

                    if (array != null)
                    {
                        for (int j = 0; j < array.Length; ++j)
                        {
                            // Each element is read through a boxed copy and stored back with
                            // SetValue, so arrays of structs are updated too.
                            object element = array.GetValue(j) ?? NewValue(fields[i].FieldType.GetElementType());
                            Read(ref element);
                            array.SetValue(element, j);
                        }
                    }
                }
                else
                {
                    if (!fields[i].IsLiteral)
                    {
                        // GetValue boxes a struct field, so the filled copy must be written back
                        // with SetValue for the change to stick.
                        object fieldValue = fields[i].GetValue(value) ?? NewValue(fields[i].FieldType);
                        Read(ref fieldValue);
                        fields[i].SetValue(value, fieldValue);
                    }
                }
            }
        }
    }

    /// <summary>
    /// defaultValue supplies the type to decode and comes back unchanged where no case applies. A
    /// class instance is filled in place and returned itself; a null one is NewValue of T.
    /// </summary>
    public T Read<T>(T defaultValue = default(T))
    {
        // Read<int>() boxes 0, matches Int32 and returns ReadInt32(). Read<string>() starts from
        // null, becomes string.Empty through NewValue and returns ReadString().
        object value = (object)defaultValue ?? NewValue(typeof(T));
        Read(ref value);
        return (T)value;
    }

    /// <summary>
    /// What a null string or object stands for on the wire: an empty string, or a new instance.
    /// </summary>
    static object NewValue(Type type)
    {
        // Activator.CreateInstance needs a public parameterless constructor for a class; value
        // types can always be created this way.
        return type == typeof(string) ? string.Empty : Activator.CreateInstance(type);
    }

    /// <summary>
    /// Copies a slice with no length prefix, unlike WriteBytes(byte[]). Zero length, a negative
    /// index, a null array or a slice running past the array's end writes nothing.
    /// </summary>
    public void WriteBytes(byte[] value, int index, int length)
    {
        if (index < 0)
            return;

        if (length == 0)
            return;

        if (value == null)
            return;

        if (value.Length < index + length)
            return;

        GetDataSize(writeIndex + length);

        Array.Copy(value, index, data, writeIndex, length);
        writeIndex += length;
    }

    /// <summary>
    /// Returns the live buffer, not a copy. Only data[ReadIndex..ReadIndex+Length) holds unread
    /// data; the rest is spare capacity or old bytes.
    /// </summary>
    public byte[] GetData()
    {
        return data;
    }

    /// <summary>
    /// Masks the whole array, spare capacity included. Applying the same code twice restores the
    /// bytes: 0x41 ^ 0x0F = 0x4E, and 0x4E ^ 0x0F = 0x41.
    /// </summary>
    public void XOR(byte code)
    {
        for (int i = 0; i < this.data.Length; i++)
        {
            this.data[i] ^= code;
        }
    }
    // 特定サイズ排他
    public void XOR(byte code, int sz)
    {
        // Only the last sz written bytes change: writeIndex 20 and sz 4 mask indices 16 to 19.
        // Calling it right after a write of sz bytes therefore masks just that write.
        int st = this.writeIndex - sz;
        for (int i = st; i < this.writeIndex; i++)
        {
            this.data[i] ^= code;
        }
    }

    /// <summary>
    /// Widens the value to a 2-byte short and copies only the first byte, which on a little-endian
    /// platform is the value itself.
    /// </summary>
    public void Write1(byte value)
    {
        int size = sizeof(byte);
        GetDataSize(writeIndex + size);
        Array.Copy(BitConverter.GetBytes(System.Convert.ToInt16(value)), 0, data, writeIndex, size);
        writeIndex += size;
    }

    /// <summary>
    /// Write2, Write4 and Write8 store raw values in the platform's byte order with no prefix.
    /// </summary>
    public void Write2(ushort value)
    {
        int size = sizeof(ushort);
        GetDataSize(writeIndex + size);
        Array.Copy(BitConverter.GetBytes(value), 0, data, writeIndex, size);
        writeIndex += size;
    }

    public void Write4(uint value)
    {
        int size = sizeof(uint);
        GetDataSize(writeIndex + size);
        Array.Copy(BitConverter.GetBytes(value), 0, data, writeIndex, size);
        writeIndex += size;
    }

    public void Write8(ulong value)
    {
        int size = sizeof(ulong);
        GetDataSize(writeIndex + size);
        Array.Copy(BitConverter.GetBytes(value), 0, data, writeIndex, size);
        writeIndex += size;
    }

    /// <summary>
    /// Uses the same layout as WriteString, so ReadString can read it. A string argument binds here
    /// rather than to Write(object).
    /// </summary>
    public void Write(string value)
    {
        WriteUInt16((ushort)value.Length);
        int size = value.Length * 2;
        GetDataSize(writeIndex + size);
        Array.Copy(Encoding.Unicode.GetBytes(value), 0, data, writeIndex, size);
        writeIndex += size;
    }

    /// <summary>
    /// Moves length unread bytes from src into this packet and advances src's read cursor. With src
    /// at ReadIndex 4 and Length 16, length 10 copies src bytes 4 to 13 and leaves its ReadIndex at
    /// 14. Nothing happens if length is not positive or src holds fewer unread bytes.
    /// </summary>
    public void WriteInt32(Packet src, int length)
    {
        if (length <= 0)
            return;

        if (src.Length < length)
            return;

        GetDataSize(writeIndex + length);

        Array.Copy(src.data, src.readIndex, data, writeIndex, length);
        src.readIndex += length;
        writeIndex += length;
    }
}
