/*
 * A fixed 4100-byte message buffer with an 8-byte header (total size, then opcode, both stored in
 * BitConverter's machine byte order), followed by a body written and read in sequence. Writes
 * append at m_nWPos and silently skip any value that would reach the buffer end. Reads advance
 * m_nRPos from the body start and return zero or empty when too few written bytes remain, so a
 * wrong read order yields defaults instead of exceptions. The size field is refreshed only when
 * GetData runs, which ClientSocket calls before sending.
 */
using UnityEngine;
using System;
using System.Text;

public class Packet 
{
    /// <summary>
    /// 4100 bytes, the largest whole packet including the header; ClientSocket also uses it as the
    /// upper bound for incoming sizes.
    /// </summary>
    public static readonly UInt32 Length = 1024 * 4 + 4;
    public static readonly UInt32 HeadSize = 8;

    public Packet()
    {
        Reset(0);
    }

    public Packet(UInt32 nOpcode)
    {
        Reset(nOpcode);
    }

    /// <summary>
    /// Clears the buffer only if something was written, then writes a header whose size field is 8
    /// until GetData overwrites it with the real length.
    /// </summary>
    public void Reset(UInt32 nOpcode)
    {
        if (m_nWPos > 0)
        {
            Array.Clear(m_szBuffer, 0, m_szBuffer.Length);
            m_nWPos = 0;
        }

        //默认包头部是包大小
        WriteUInt32(HeadSize);
        //默认第二个字段是protocolID
        WriteUInt32(nOpcode);

        m_nRPos = HeadSize;
    }

    public void Reset(byte[] szData, UInt32 nLen)
    {
        // Null data, zero length, a length beyond the source or beyond 4100 bytes leaves the
        // packet unchanged without any error.
        if (szData == null || nLen == 0 || szData.Length < nLen || nLen > Length)
            return;

        if (m_nWPos > 0)
        {
            Array.Clear(m_szBuffer, 0, m_szBuffer.Length);
            m_nWPos = 0;
        }

        Array.Copy(szData, m_szBuffer, nLen);

        // The write position becomes the copied length, which caps every later read at these
        // bytes.
        m_nWPos = nLen;
        m_nRPos = HeadSize;
    }

    public UInt32 GetSize()
    {
        return m_nWPos;
    }

    public UInt32 GetHeadSize()
    {
        // Returns the size field as stored, not m_nWPos; for a received packet this is the length
        // the sender declared.
        UInt32 m_hSize = System.BitConverter.ToUInt32(m_szBuffer, 0);
        return m_hSize;
    }

    public UInt32 GetOpcode()
    {
        //取得消息类型
        UInt32 Opcode = BitConverter.ToUInt32(m_szBuffer, 4);
        return Opcode;
    }

    public UInt32 GetSpace()
    {
        return Length - m_nWPos;
    }

    /// <summary>
    /// As a side effect, stamps m_nWPos into the size field. It returns the whole internal array,
    /// so callers need GetSize to know how many bytes are valid.
    /// </summary>
    public byte[] GetData()
    {
        // 写入包大小
        byte[] szSize = System.BitConverter.GetBytes(m_nWPos);
        Array.Copy(szSize, 0, m_szBuffer, 0, szSize.Length);
        return m_szBuffer;
    }

    public UInt32 GetReadPos()
    {
        return m_nRPos;
    }

    public UInt32 GetWritePos()
    {
        return m_nWPos;
    }

    // 写入操作
    public void WriteInt8(SByte value)
    {
        // Every write check uses >=, so the last buffer byte is never filled; for example, at
        // m_nWPos 4096 a 4-byte write is skipped because 4100 >= 4100.
        if (m_nWPos + 1 >= Length)
            return;

        byte[] szByte = { (byte)value };

        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += 1;
    }

    public void WriteInt16(Int16 value)
    {
        if (m_nWPos + 2 >= Length)
            return;

        byte[] szByte = System.BitConverter.GetBytes(value);

        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += 2;
    }

    public void WriteInt32(Int32 value)
    {
        if (m_nWPos + 4 >= Length)
            return;

        byte[] szByte = System.BitConverter.GetBytes(value);

        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += 4;
    }

    public void WriteInt64(Int64 value)
    {
        if (m_nWPos + 8 >= Length)
            return;

        byte[] szByte = System.BitConverter.GetBytes(value);

        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += 8;
    }

    public void WriteUInt8(byte value)
    {
        if (m_nWPos + 1 >= Length)
            return;

        byte[] szByte = { value };

        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += 1;
    }

    public void WriteUInt16(UInt16 value)
    {
        if (m_nWPos + 2 >= Length)
            return;

        byte[] szByte = System.BitConverter.GetBytes(value);

        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += 2;
    }

    public void WriteUInt32(UInt32 value)
    {
        if (m_nWPos + 4 >= Length)
            return;

        byte[] szByte = System.BitConverter.GetBytes(value);

        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += 4;
    }

    public void WriteUInt64(UInt64 value)
    {
        if (m_nWPos + 8 >= Length)
            return;

        byte[] szByte = System.BitConverter.GetBytes(value);

        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += 8;
    }

    public void WriteFloat(float value)
    {
        if (m_nWPos + 4 >= Length)
            return;

        byte[] szByte = System.BitConverter.GetBytes(value);

        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += 4;
    }

    public void WriteDouble(double value)
    {
        if (m_nWPos + 8 >= Length)
            return;

        byte[] szByte = System.BitConverter.GetBytes(value);

        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += 8;
    }

    public void WriteBool(bool value)
    {
        if (m_nWPos + 1 >= Length)
            return;

        // GetBytes of a bool yields a single byte, matching the 1-byte advance.
        byte[] szByte = System.BitConverter.GetBytes(value);

        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += 1;
    }

    /// <summary>
    /// Strings are a 2-byte UTF-8 byte count followed by the bytes, with no terminator; for
    /// example, "ab" becomes 02 00 61 62 on a little-endian machine. A null string writes nothing,
    /// not even a length.
    /// </summary>
    public void WriteString(string value)
    {
        if (value == null)
            return;

        byte[] szByte = Encoding.UTF8.GetBytes(value);
        UInt16 strSize = (UInt16)szByte.Length;
        // The check covers the prefix and the text together, so a string is written whole or not
        // at all.
        if (m_nWPos + 2 + strSize >= Length)
            return;

        // 写入字符串长度
        WriteUInt16(strSize);

        // 写入字符串
        Array.Copy(szByte, 0, m_szBuffer, m_nWPos, szByte.Length);
        m_nWPos += strSize;
    }

    // 读取操作
    public SByte ReadInt8()
    {
        SByte value = 0;

        // Reads are bounded by m_nWPos, not the array end, so bytes past the written or received
        // length are never returned.
        if (m_nRPos + 1 <= m_nWPos)
        {
            value = (SByte)m_szBuffer[m_nRPos];
            m_nRPos += 1;
        }

        return value;
    }

    public Int16 ReadInt16()
    {
        Int16 value = 0;

        if (m_nRPos + 2 <= m_nWPos)
        {
            value = BitConverter.ToInt16(m_szBuffer, (int)m_nRPos);
            m_nRPos += 2;
        }

        return value;
    }

    public Int32 ReadInt32()
    {
        Int32 value = 0;

        if (m_nRPos + 4 <= m_nWPos)
        {
            value = BitConverter.ToInt32(m_szBuffer, (int)m_nRPos);
            m_nRPos += 4;
        }

        return value;
    }

    public Int64 ReadInt64()
    {
        Int64 value = 0;

        if (m_nRPos + 8 <= m_nWPos)
        {
            value = BitConverter.ToInt64(m_szBuffer, (int)m_nRPos);
            m_nRPos += 8;
        }

        return value;
    }

    public byte ReadUInt8()
    {
        byte value = 0;

        if (m_nRPos + 1 <= m_nWPos)
        {
            value = m_szBuffer[m_nRPos];
            m_nRPos += 1;
        }

        return value;
    }

    public UInt16 ReadUInt16()
    {
        UInt16 value = 0;

        if (m_nRPos + 2 <= m_nWPos)
        {
            value = BitConverter.ToUInt16(m_szBuffer, (int)m_nRPos);
            m_nRPos += 2;
        }

        return value;
    }

    public UInt32 ReadUInt32()
    {
        UInt32 value = 0;

        if (m_nRPos + 4 <= m_nWPos)
        {
            value = BitConverter.ToUInt32(m_szBuffer, (int)m_nRPos);
            m_nRPos += 4;
        }

        return value;
    }

    public UInt64 ReadUInt64()
    {
        UInt64 value = 0;

        if (m_nRPos + 8 <= m_nWPos)
        {
            value = BitConverter.ToUInt64(m_szBuffer, (int)m_nRPos);
            m_nRPos += 8;
        }

        return value;
    }

    public float ReadFloat()
    {
        float value = 0;

        if (m_nRPos + 4 <= m_nWPos)
        {
            value = BitConverter.ToSingle(m_szBuffer, (int)m_nRPos);
            m_nRPos += 4;
        }

        return value;
    }

    public double ReadDouble()
    {
        double value = 0;

        if (m_nRPos + 8 <= m_nWPos)
        {
            value = BitConverter.ToDouble(m_szBuffer, (int)m_nRPos);
            m_nRPos += 8;
        }

        return value;
    }

    public bool ReadBool()
    {
        bool value = false;

        if (m_nRPos + 1 <= m_nWPos)
        {
            value = BitConverter.ToBoolean(m_szBuffer, (int)m_nRPos);
            m_nRPos += 1;
        }

        return value;
    }

    /// <summary>
    /// A zero length returns empty. If the length claims more bytes than remain, the 2-byte prefix
    /// is still consumed but the text is not, and empty is returned.
    /// </summary>
    public string ReadString()
    {
        string value = string.Empty;

        UInt16 strSize = ReadUInt16();
        if (strSize == 0)
        {
            return value;
        }

        if (m_nRPos + strSize <= m_nWPos)
        {
            value = Encoding.UTF8.GetString(m_szBuffer, (int)m_nRPos, (int)strSize);
            m_nRPos += strSize;
        }

        return value;
    }

    /// <summary>
    /// Next byte to read; it starts at 8 after either Reset, so reads begin at the body.
    /// </summary>
    private UInt32 m_nRPos;
    /// <summary>
    /// Number of valid bytes, header included.
    /// </summary>
    private UInt32 m_nWPos;
    private byte[] m_szBuffer = new byte[Length];
}
