// Stand-in for UNet's message serialization (NetworkWriter, NetworkReader, NetworkCRC, MsgType),
// used by the scripts written in UNet's generated form: real bytes, read back in the order written.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class MsgType
    {
        public const short Rpc = 2;
        public const short Command = 5;
    }

    public static class NetworkCRC
    {
        /// <summary>
        /// Does nothing in this stub, unlike UNet, where RegisterBehaviour records the behaviour
        /// name and channel for its script CRC check.
        /// </summary>
        public static void RegisterBehaviour(string name, int channel) { }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter w;
        public NetworkWriter() { w = new BinaryWriter(stream, Encoding.UTF8); }
        public byte[] ToArray() { return stream.ToArray(); }
        public short Position { get { return (short)stream.Position; } }

        public void Write(byte v) { w.Write(v); }
        public void Write(short v) { w.Write(v); }
        public void Write(ushort v) { w.Write(v); }
        public void Write(int v) { w.Write(v); }
        public void Write(uint v) { w.Write(v); }
        public void Write(float v) { w.Write(v); }
        public void Write(bool v) { w.Write(v); }
        /// <summary>
        /// Strings go out with BinaryWriter's 7-bit length prefix, not UNet's ushort byte count, so
        /// only this stub's NetworkReader can read them back.
        /// </summary>
        public void Write(string v) { w.Write(v ?? ""); }
        public void Write(Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
        public void Write(Quaternion v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); w.Write(v.w); }
        public void Write(NetworkInstanceId v) { WritePackedUInt32(v.Value); }

        /// <summary>UNet's packed form: small values take fewer bytes.</summary>
        public void WritePackedUInt32(uint v)
        {
            if (v <= 240) { w.Write((byte)v); return; }
            if (v <= 2287) { w.Write((byte)((v - 240) / 256 + 241)); w.Write((byte)((v - 240) % 256)); return; }
            if (v <= 67823) { w.Write((byte)249); w.Write((byte)((v - 2288) / 256)); w.Write((byte)((v - 2288) % 256)); return; }
            // Every value above 67823 takes a 250 marker and four bytes here, and ReadPackedUInt32
            // reads any marker of 250 or more that way; UNet uses 250 with three bytes up to
            // 16777215 and 251 with four bytes beyond.
            w.Write((byte)250); w.Write(v);
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader r;
        public NetworkReader(byte[] buffer) { r = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8); }

        public short ReadInt16() { return r.ReadInt16(); }
        public float ReadSingle() { return r.ReadSingle(); }
        public bool ReadBoolean() { return r.ReadBoolean(); }
        public string ReadString() { return r.ReadString(); }
        public Vector3 ReadVector3() { return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
        public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }

        public uint ReadPackedUInt32()
        {
            byte a0 = r.ReadByte();
            if (a0 < 241) return a0;
            if (a0 < 249) return (uint)(240 + 256 * (a0 - 241) + r.ReadByte());
            if (a0 == 249) return (uint)(2288 + 256 * r.ReadByte() + r.ReadByte());
            return r.ReadUInt32();
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class EmptyMessage { }
}
