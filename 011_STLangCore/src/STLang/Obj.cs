/*
 * Symbol-table entry linked into lists through Next, with Locals pointing at another list. It
 * holds layout data such as stack position, address, network number and array bounds. It also
 * computes the deepest stack reachable through the calls recorded in CallingProcedureStackInfo,
 * where uint.MaxValue means not yet known.
 */
using System;
using System.Collections.Generic;

namespace Jalmenex.STLang
{
    public class Obj
    {
        public string Name { get; set; }
        public StType Type { get; set; }
        public Obj Next { get; set; }

        public StObjectKind Kind { get; set; }
        public uint StackPosition { get; set; }
        public uint Address { get; set; }
        public uint NetworkNumber { get; set; }
        public int NestingLevel { get; set; }
        public Obj Locals { get; set; }
        public ushort VariableNumber;
        public uint[] DefaultValue { get; set; }
        public uint ArrayLowerBound { get; set; }
        public uint ArrayUpperBound { get; set; }
        public uint NextAddress { get; set; }
        public bool IsInOutArea { get; set; }
        public bool IsPredefined { get; set; }

        public List<CallingProcedureStack> CallingProcedureStackInfo;

        /// <summary>
        /// Takes the largest of its own MaxStack and, for each recorded call, that network's
        /// MaxUsedStack plus StackDepthBeforeCall. For example, MaxStack 4 and one call at depth 3
        /// into a network needing 6 give 9. A network still at uint.MaxValue makes the whole result
        /// uint.MaxValue.
        /// </summary>
        public uint MaxUsedStack()
        {
            uint maxStack = this.MaxStack;
            if (this.CallingProcedureStackInfo == null)
            {
                return this.MaxStack;
            }
            foreach (var info  in this.CallingProcedureStackInfo)
            {
                if (info.CallingNetwork.MaxUsedStack() == uint.MaxValue)
                {
                    return uint.MaxValue;
                }
                if (maxStack < info.CallingNetwork.MaxUsedStack() + info.StackDepthBeforeCall)
                {
                    maxStack = info.CallingNetwork.MaxUsedStack() + info.StackDepthBeforeCall;
                }
            }

            return maxStack;
        }

        /// <summary>
        /// Starts at uint.MaxValue, the value MaxUsedStack treats as unknown.
        /// </summary>
        public uint MaxStack { get; set; } = uint.MaxValue;
        /// <summary>
        /// Array types are numbered 100 above their element type (element value 3 becomes 103), so
        /// any type value over 100 counts as an array.
        /// </summary>
        public bool IsArray => Convert.ToInt32(this.Type) > 100;
        /// <summary>
        /// Bounds are inclusive: lower 1 and upper 10 give 10.
        /// </summary>
        public uint ArraySize => 1 + (this.ArrayUpperBound - this.ArrayLowerBound);
        public StType ArrayElementType => this.IsArray ? (StType)Enum.ToObject(typeof(StType), Convert.ToInt32(this.Type) - 100) : StType.Undef;

        public static StType PrivitiveTypeToArray(StType t)
        {
            return (StType)Enum.ToObject(typeof(StType), Convert.ToInt32(t + 100));
        }

        public Obj()
        {
        }

        /// <summary>
        /// One shared instance with public setters, so any change to it is seen everywhere it is
        /// used.
        /// </summary>
        public static Obj Undefined { get; } = new Obj()
        {
            Name = ("undef"),
            Type = StType.Undef,
            Kind = StObjectKind.Variable,
            Address = 0,
            NestingLevel = 0
        };
    }
}
