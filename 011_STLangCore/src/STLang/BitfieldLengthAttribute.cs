/*
 * Attribute that tags a field with an unsigned bit-field length, read back through Length; at most
 * one per field.
 */
using System;

namespace Jalmenex.STLang
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    sealed class BitfieldLengthAttribute : Attribute
    {
        readonly uint _length;

        public BitfieldLengthAttribute(uint length)
        {
            this._length = length;
        }

        public uint Length => this._length;
    }
}
