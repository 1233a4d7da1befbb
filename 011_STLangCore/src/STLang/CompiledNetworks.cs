/*
 * Bundles network pointers, code bytes, maximum stack and maximum RAM arrays behind get-only
 * properties. It converts implicitly to and from a four-element tuple in that same order and
 * deconstructs the same way. The arrays are shared by reference, not copied, and a default
 * instance holds null arrays.
 */
using System;

namespace Jalmenex.STLang
{
    public struct CompiledNetworks
    {
        public uint[] NetworkPointers { get; }
        public byte[] Networks { get; }
        public uint[] MaxStack { get; }
        public uint[] MaxRAM { get; }
        public CompiledNetworks(uint[] networkPointers, byte[] networks, uint[] maxStack, uint[] maxRAM)
        {

            NetworkPointers = networkPointers;
            Networks = networks;
            MaxStack = maxStack;
            MaxRAM = maxRAM;
        }

        public void
            Deconstruct(out uint[] networkPointers, out byte[] networks, out uint[] maxStack, out uint[] maxRAM)
        {

            networkPointers = NetworkPointers;
            networks = Networks;
            maxStack = MaxStack;
            maxRAM = MaxRAM;

        }

        public static implicit operator ValueTuple<uint[], byte[], uint[], uint[]>(CompiledNetworks value)
            => (value.NetworkPointers, value.Networks, value.MaxStack, value.MaxRAM);
        public static implicit operator CompiledNetworks(ValueTuple<uint[], byte[], uint[], uint[]> value)
            => new CompiledNetworks(value.Item1, value.Item2, value.Item3, value.Item4);

    }
}
