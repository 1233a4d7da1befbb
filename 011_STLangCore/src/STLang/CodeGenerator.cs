/*
 * Turns opcodes and operands into code inside a Target while simulating the operand stack, and can
 * dump that code back as a disassembly. Each emit method writes operands and opcode through
 * Target.Push and Target.AddOp. It then sets ProgramCounter to the address returned for the
 * instruction's first written word and records PreviousComandLength. It also adjusts
 * StackDeltaPointer and raises MaxStack whenever the depth reaches a new peak. Stack effects come
 * from the static asm_set table via GetInstruction, except in the multi-operand helpers, which
 * change the depth directly. Network bookkeeping is passed to the Target, and Decode rereads the
 * written code from StartPrg, using ProgramCounter as its cursor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Jalmenex.STLang.Logging;

namespace Jalmenex.STLang
{
    public class CodeGenerator
    {
        private readonly Target _target;
        private readonly ILogger _logger;
        public uint CurrentNetworkNumber => this._target.CurrentNetworkNumber;

        /// <summary>
        /// Simulated operand stack depth at the current point of emission; each emitted opcode
        /// changes it by its StackDelta, and MaxStack is compared against it.
        /// </summary>
        public int StackDeltaPointer { get; set; }

        /// <summary>
        /// Address the Target returned for the first word of the most recently emitted instruction;
        /// Decode overwrites it while reading, so it no longer holds that address after a dump.
        /// </summary>
        public uint ProgramCounter { get; private set; }

        public uint CurrentFunctionEnter { get; set; }
        public uint CurrentNetwork { get; set; }

        /// <summary>
        /// Puts CurrentNetwork in the low 16 bits and the distance from CurrentFunctionEnter in the
        /// bits above. For example, network 3, function entry 0x100 and counter 0x120 give
        /// 0x20&lt;&lt;16 | 3 = 0x200003. The two fields stay apart only while the network number
        /// is below 0x10000.
        /// </summary>
        public uint GetLabelData(uint currentProgramCounter)
        {
            return this.CurrentNetwork | ((currentProgramCounter - this.CurrentFunctionEnter)<<16);
        }

        /// <summary>
        /// Highest StackDeltaPointer seen across emitted instructions; only raised inside this
        /// class, never lowered.
        /// </summary>
        public uint MaxStack { get; private set; }

        /// <summary>
        /// Length value of the last emitted instruction, as each emit method sets it. It is 2 for a
        /// bare opcode, 4 with a 16-bit operand, and 6 with a 32-bit operand or for the stack,
        /// memory and RS helpers. It starts at 2.
        /// </summary>
        public uint PreviousComandLength { get; private set; } = 2;

        /// <summary>
        /// Without a logger, EmptyLogger.Instace is used, so every Write call below can run
        /// unguarded.
        /// </summary>
        public CodeGenerator(Target target, ILogger logger = null)
        {
            this._target = target;
            this._logger = logger ?? EmptyLogger.Instace;
        }

        /// <summary>
        /// Writes a fixed table of 64 32-bit words to the Constant area and then stores the address
        /// of its first word at GlobalVariablesInitPointer; a null array writes nothing at all.
        /// </summary>
        public void SaveAndWriteGlobalInitTable(uint[] defaults)
        {
            uint address=0;
            if (defaults == null)
            {
                return;
            }

            for (uint i = 0; i < 64; i++)
            {
                // Missing entries become 0 and entries past 64 are dropped. For an empty array,
                // Length - 1 is -1 and the uint/int comparison is done as long, so every word is
                // 0.
                uint value = (i <= defaults.Length - 1) ? defaults[i] : 0;
                // Only the first word's address is kept; it becomes the table address written
                // after the loop.
                if (i == 0)
                {
                    address = this._target.Push(value, 4, Area.Constant, UInt32.MaxValue);
                    this._logger.Write($" SaveAndWriteGlobalInitTable at {address:X}: {value:X} ");
                }
                else
                {
                    this._logger.Write($" {value:X} ");
                    this._target.Push(value, 4, Area.Constant, UInt32.MaxValue);
                }
            }

            // Passing GlobalVariablesInitPointer as the last argument places the table address at
            // that slot, the same explicit-address form that Patch uses.
            this._target.Push(address, 4, Area.Constant, this._target.GlobalVariablesInitPointer);
            this._logger.WriteLine("");
        }

        /// <summary>
        /// Emits STACKSTACK with three 16-bit operands written ahead of the opcode in from, to,
        /// size order. Stack depth is left unchanged, matching its zero delta in asm_set. Returns
        /// the address of the first operand.
        /// </summary>
        public uint EmitStackToStack(ushort from, ushort to, ushort size)
        {
            this._logger.Write($" Stack delta=[ {this.StackDeltaPointer}; ]");
            this.ProgramCounter=this._target.Push(from, 2, Area.Constant);
            this._logger.Write($"[ {from} {to} {size} ]");
            this._target.Push(to, 2, Area.Constant);
            this._target.Push(size, 2, Area.Constant);
            this._target.AddOp(Op.STACKSTACK);
            this.PreviousComandLength = 6;
            return this.ProgramCounter;
        }

        /// <summary>
        /// Emits MULTIPUSH with its 16-bit count ahead of the opcode. It raises the depth by count
        /// directly, since the MULTIPUSH delta in asm_set is 0. For example, depth 2 with count 3
        /// gives 5, and MaxStack becomes at least 5.
        /// </summary>
        public uint EmitMultiPush(ushort count)
        {
            this._logger.Write($" Stack delta=[ {this.StackDeltaPointer}; ]");
            this.ProgramCounter=this._target.Push(count, 2, Area.Constant);
            this.StackDeltaPointer += count;
            if (this.StackDeltaPointer > this.MaxStack)
            {
                // The depth is at least 1 here because it exceeds a uint value, so the conversion
                // cannot throw.
                this.MaxStack = Convert.ToUInt32(this.StackDeltaPointer);
            }
            this._logger.Write($"[ {count} ]");
            this._target.AddOp(Op.MULTIPUSH);
            this.PreviousComandLength = 4;
            return this.ProgramCounter;
        }

        /// <summary>
        /// Writes the destination before the source, the reverse of the parameter order; the stack
        /// depth is unchanged.
        /// </summary>
        public uint EmitMemoryToMemory(ushort from, ushort to)
        {
            this._logger.Write($" Stack delta=[ {this.StackDeltaPointer}; ]");
            this._logger.Write($"[ from{from} to{to} ]");
            this.ProgramCounter = this._target.Push(to, 2, Area.Constant);
            this._target.Push(from, 2, Area.Constant);
            this._target.AddOp(Op.MEMTOMEM);
            this.PreviousComandLength = 6;
            return this.ProgramCounter;
        }

        /// <summary>
        /// Emits RSPUT with the variable's 32-bit value, then a 16-bit stack position, then the
        /// opcode. It lowers the depth by 2 directly rather than through asm_set. MaxStack is not
        /// touched because the depth only falls.
        /// </summary>
        public uint EmitRsPut(VariableT variableAttribute, ushort stackPos)
        {
            this._logger.Write($" Stack delta=[ {this.StackDeltaPointer}; ]");
            uint addr = variableAttribute.GetValue();
            uint programCount = this._target.Push(addr, 4, Area.Constant);
            this.ProgramCounter = programCount;
            this._target.Push(stackPos, 2, Area.Constant);
            this._logger.Write($"[ {addr} {stackPos} ]");
            this.StackDeltaPointer -= 2;
            this._target.AddOp(Op.RSPUT);
            this.PreviousComandLength = 6;
            return programCount;
        }

        /// <summary>
        /// Same layout as EmitRsPut but with RSGET, and the stack depth stays as it is.
        /// </summary>
        public uint EmitRsGet(VariableT variableAttribute, ushort stackPos)
        {
            this._logger.Write($" Stack delta=[ {this.StackDeltaPointer}; ]");
            uint addr = variableAttribute.GetValue();
            uint programCount = this._target.Push(addr, 4, Area.Constant);
            this.ProgramCounter = programCount;
            this._target.Push(stackPos, 2, Area.Constant);
            this._logger.Write($"[ {addr} {stackPos} ]");
            this._target.AddOp(Op.RSGET);
            this.PreviousComandLength = 6;
            return programCount;
        }

        /// <summary>
        /// Emits a bare opcode and applies its asm_set stack delta. The opcode is written before
        /// validation, so it stays in the code even when validation fails. An unknown opcode or a
        /// pop below zero logs and returns 0, leaving depth, ProgramCounter and
        /// PreviousComandLength unchanged.
        /// </summary>
        public uint Emit(Op op)
        {
            this._logger.Write($" Stack delta=[ {this.StackDeltaPointer}; ]");
            uint pc = this._target.AddOp(op);
            var pCode = GetInstruction((int)op);
            if (pCode.Code == Op.NOT_OP)
            {
                this._logger.WriteLine($"Unknown code");
                return 0;
            }

            // Rejects a pop below zero. At depth 1, ADD (-1) passes because -1 < -1 is false,
            // leaving depth 0. At depth 0 the same ADD fails.
            if (pCode.StackDelta < -this.StackDeltaPointer)
            {
                this._logger.WriteLine($"Stack corruption");
                return 0;
            }
            this.StackDeltaPointer += pCode.StackDelta;

            if (this.StackDeltaPointer > this.MaxStack)
            {
                this.MaxStack = (uint)this.StackDeltaPointer;
            }

            this.ProgramCounter = pc;
            this.PreviousComandLength = 2;
            return pc;
        }

        /// <summary>
        /// Like Emit(Op) but with a 16-bit operand, and a pop below zero throws instead of
        /// returning 0.
        /// </summary>
        public uint Emit(Op op, ushort value)
        {
            this._logger.Write($" Stack delta=[ {this.StackDeltaPointer}; ]");
            uint pc = this._target.AddOp(op, value, true);
            var pCode = GetInstruction((int) op);
            if (pCode.Code == Op.NOT_OP)
            {
                this._logger.WriteLine("Unknown code");
                return 0;
            }

            if (pCode.StackDelta < -this.StackDeltaPointer)
            {
                throw new Exception("Stack corruption");
            }
            this.StackDeltaPointer += pCode.StackDelta;

            if (this.StackDeltaPointer > this.MaxStack)
            {
                this.MaxStack = (uint) this.StackDeltaPointer;
            }

            this.ProgramCounter = pc;
            this.PreviousComandLength = 4;
            return pc;
        }

        /// <summary>
        /// Same as Emit(Op, ushort) but without the underflow check. MULTI_DROP uses its operand as
        /// the pop count because its table delta is 0: depth 5 with value 3 leaves 2.
        /// </summary>
        public uint PreEmit(ushort value, Op op)
        {
            this._logger.Write($" Stack delta=[ {this.StackDeltaPointer}; ]");
            uint pc = this._target.AddOp(op, value, true);
            var pCode = GetInstruction((int) op);
            if (pCode.Code == Op.NOT_OP)
            {
                this._logger.WriteLine("Unknown code");
                return 0;
            }
            if (op != Op.MULTI_DROP)
            {
                this.StackDeltaPointer += pCode.StackDelta;
            }
            else
            {
                this.StackDeltaPointer -= value;
            }

            if (this.StackDeltaPointer > this.MaxStack)
            {
                this.MaxStack = (uint) this.StackDeltaPointer;
            }

            this.ProgramCounter = pc;
            this.PreviousComandLength = 4;
            return pc;
        }
        /// <summary>
        /// Emits an opcode with a 32-bit operand. The depth is updated without any lower-bound
        /// check.
        /// </summary>
        public uint Emit(Op op, uint value)
        {
            this._logger.Write($" Stack delta=[ {this.StackDeltaPointer}; ]");
            uint pc = this._target.AddOp(op, value, false);
            var pCode = GetInstruction((int) op);
            if (pCode.Code == Op.NOT_OP)
            {
                this._logger.WriteLine("Unknown code");
                return 0;
            }

            this.StackDeltaPointer += pCode.StackDelta;
            if (this.StackDeltaPointer > this.MaxStack)
            {
                this.MaxStack = (uint) this.StackDeltaPointer;
            }

            this.ProgramCounter = pc;
            this.PreviousComandLength = 6;
            return pc;
        }

        /// <summary>
        /// Writes a 4-byte word at a given address in the Constant area, using the explicit-address
        /// form of Push.
        /// </summary>
        public void Patch(uint address, uint value)
        {
            this._target.Push(value, 4, Area.Constant, address);
        }

        /// <summary>
        /// Built-in functions that resolve directly to opcodes. REAL_TO_BOOL chains FLOAT_TO_ULONG
        /// and then TO_BIT through OperAdd, and SEL leaves its two value types and its result as
        /// Undef.
        /// </summary>
        public static readonly EmbeddedFunction[] EmbeddedFunctions =
        {
            new EmbeddedFunction("SHL", Op.L_SHIFT, new StType[] {StType.Integer, StType.Integer}, StType.Integer),
            new EmbeddedFunction("SHR", Op.R_SHIFT, new StType[] {StType.Integer, StType.Integer}, StType.Integer),
            new EmbeddedFunction("POW", Op.FPOW, new StType[] {StType.Real, StType.Real}, StType.Real),
            new EmbeddedFunction("ABS", Op.FABS, new StType[] {StType.Real}, StType.Real),
            new EmbeddedFunction("UDINT_TO_REAL", Op.ULONG_TO_FLOAT, new StType[] {StType.Integer}, StType.Real),
            new EmbeddedFunction("UDINT_TO_BOOL", Op.TO_BIT, new StType[] {StType.Integer}, StType.Boolean),
            new EmbeddedFunction("REAL_TO_UDINT", Op.FLOAT_TO_ULONG, new StType[] {StType.Real}, StType.Integer),
            new EmbeddedFunction("REAL_TO_BOOL", Op.FLOAT_TO_ULONG, new StType[] {StType.Real}, StType.Boolean,
                Op.TO_BIT),
            new EmbeddedFunction("BOOL_TO_REAL", Op.ULONG_TO_FLOAT, new StType[] {StType.Boolean}, StType.Real),
            new EmbeddedFunction("BOOL_TO_UDINT", Op.TO_BIT, new StType[] {StType.Boolean}, StType.Integer),
            new EmbeddedFunction("SEL", Op.SEL, new StType[] {StType.Boolean, StType.Undef, StType.Undef},
                StType.Undef),
            new EmbeddedFunction("CD32", Op.CODE32, new StType[] {StType.Integer}, StType.Integer),
            new EmbeddedFunction("DC32", Op.DECODE32, new StType[] {StType.Integer}, StType.Integer)
        };

        public class EmbeddedFunction
        {
            public EmbeddedFunction(string code, Op oper, StType[] argumentsTypes, StType result, Op operAdd = Op.NOT_OP)
            {
                Code = code;
                Oper = oper;
                OperAdd = operAdd;
                ArgumentsTypes = argumentsTypes;
                Result = result;
            }
            // Код строковый
            public string Code { get; }
            // Операция командного кода
            public Op Oper { get; }
            // дополнительная операция, если есть
            public Op OperAdd { get; }
            // типы аргументов
            public StType[] ArgumentsTypes { get; }
            // тип результата функции
            public StType Result { get; }
        }

        /// <summary>
        /// Describes one opcode. StackDelta is its change in simulated stack depth; PrefixPrmBytes
        /// and PostfixPrmBytes are operand bytes before and after it. Decode reads only the postfix
        /// bytes, taking them right after the opcode.
        /// </summary>
        public struct PCode
        {
            public PCode(Op code, string name, int stackDelta, int prefixPrmBytes = 0, int postfixPrmBytes = 0)
            {
                Code = code;
                Name = name;
                StackDelta = stackDelta;
                PrefixPrmBytes = prefixPrmBytes;
                PostfixPrmBytes = postfixPrmBytes;
            }

            public Op Code { get; }
            public string Name { get; }
            public int StackDelta { get; }
            public int PrefixPrmBytes { get; }
            public int PostfixPrmBytes { get; }
        }

        /// <summary>
        /// Searched in order by GetInstruction; PUTBIT appears twice, and only its first entry is
        /// ever returned.
        /// </summary>
        public static readonly PCode[] asm_set =
        {
            new PCode(Op.DROP, "DROP", -1), // DROP 1 argument
            new PCode(Op.L_SHIFT, "L_SHIFT", -1), // L_SHIFT 2 arguments
            new PCode(Op.R_SHIFT, "R_SHIFT", -1), // R_SHIFT 2 arguments
            new PCode(Op.OR2, "OR2", -1), // OR2 2 arguments
            new PCode(Op.AND2, "AND2", -1), // AND2 2 arguments
            new PCode(Op.XOR, "XOR", -1), // XOR 2 arguments
            new PCode(Op.ADD, "ADD", -1), // ADD 2 arguments
            new PCode(Op.SUB, "SUB", -1), // SUB 2 arguments
            new PCode(Op.TO_BIT, "TO_BIT", 0), // TO_BIT 1 argument
            new PCode(Op.LOAD, "LOAD", 1, 2, 0), // LOAD offset, 
            new PCode(Op.SAVE, "SAVE", -1, 2, 0), // SAVE offset
            new PCode(Op.NOT, "NOT", 0), // NOT 1 argument
            new PCode(Op.PUTBIT, "PUTBIT", -2), // PUTBIT 3 arguments
            new PCode(Op.SEL, "SEL", -2), // SEL 3 arguments
            // case (value &  1ul << bit)==0 :0 else :1  : bit >= 32 : 0
            new PCode(Op.EXTRACT, "EXTRACT", -1), // EXTRACT  2 argument 
            //  putbit=(cell:=(cell & ~((not(enable)&&1)<<bit))) | ((enable&&1) << bit)
            new PCode(Op.PUTBIT, "PUTBIT", -2), // PUTBIT  3 arguments
            //only for integer operands
            new PCode(Op.GT, "GT", -1), // GT 2 arguments 
            new PCode(Op.EQ, "EQ", -1), // EQ 2 arguments 
            new PCode(Op.JUMPNOT, "JUMPNOT", -1, 0, 4), // JUMPNOT 32bit-displacement 1 command on stack 
            new PCode(Op.MUL, "MUL", -1, 2, 0), // 16bit-factor MUL  1 command on stack 
            new PCode(Op.DIV, "DIV", -1, 2, 0), // 16bit-divider DIV 1 command on stack 
            new PCode(Op.MOD, "MOD", -1, 2, 0), // 16bit-divider MOD 1 command on stack 
            new PCode(Op.DUP, "DUP", 1), // DUP 1 command on stack 
            new PCode(Op.DECODE32, "DECODE32", 0), // DECODE32 1 command on stack 
            new PCode(Op.CODE32, "CODE32", 0), // CODE32 1 command on stack 
            //only for real operands
            new PCode(Op.FGT, "FGT", -1), // FGT 2 arguments 
            new PCode(Op.FEQ, "FEQ", -1), // FEQ 2 arguments 
            new PCode(Op.FADD, "FADD", -1), // FADD 2 arguments 
            new PCode(Op.FSUB, "FSUB", -1), // FSUB 2 arguments 
            new PCode(Op.FMUL, "FMUL", -1), // FMUL 2 arguments 
            new PCode(Op.FDIV, "FDIV", -1), // FDIV 2 arguments 
            new PCode(Op.FPOW, "FPOW", -1), // FPOW 2 arguments 
            new PCode(Op.FABS, "FABS", 0), // FABS 1 argument 
            new PCode(Op.FLOAT_TO_ULONG, "FLOAT_TO_ULONG", 0), // FLOAT_TO_ULONG 1 argument 
            new PCode(Op.ULONG_TO_FLOAT, "ULONG_TO_FLOAT", 0), // ULONG_TO_FLOAT 1 argument 
            new PCode(Op.FGE, "FGE", -1), // FGE 2 arguments 
            new PCode(Op.FLT, "FLT", -1), // FLT 2 arguments 
            new PCode(Op.FLE, "FLE", -1), // FLE 2 arguments 

            new PCode(Op.STACK_LOAD, "STACK_LOAD", 1, postfixPrmBytes: 4), // STACK_LOAD offset
            new PCode(Op.RLOAD, "RLOAD", 0, 2, 0), // RLOAD +18bit-displacement
            new PCode(Op.RSAVE, "RSAVE", -2, 2, 0), // RSAVE +18bit-displacement
            new PCode(Op.RLOAD_I, "RLOAD_I", 1, 2, 0), // RLOAD_I  +18bit-displacement
            new PCode(Op.RSAVE_I, "RSAVE_I", -1, 2, 0), // RSAVE_I   +18bit-displacement
            //complex operands
            new PCode(Op.LT, "LT", -1, 2, 0), // 18bit-num LT
            new PCode(Op.LE, "LE", -1, 2, 0), // 18bit-num LE
            new PCode(Op.GE, "GE", -1, 2, 0), // 18bit-num GE

            new PCode(Op.SGET, "SGET", 1, 2, 0), // SGET +18bit-displacement stack + uint16 -> stack+1
            new PCode(Op.SPUT, "SPUT", -1, 2, 0), // SPUT +18bit-displacement stack-uint16 -> stack-1
            new PCode(Op.MULTI_DROP, "MULTI_DROP", 0, 2, 0), // MULTI_DROP 16-bit count

            new PCode(Op.RSGET, "RSGET", 0, 6), // RSGET         +18bit-displacement,byte # + CPL:6
            new PCode(Op.RSPUT, "RSPUT", -1, 6), // RSPUT         +18bit-displacement,byte # + CPL:6
            new PCode(Op.STACKSTACK, "STACKSTACK", 0, 6), // +16bit-from,+16bit-to,+16bit-size
            new PCode(Op.MEMTOMEM, "MEMTOMEM", 0, 4), // MEMTOMEM +12bit-destination,+18bit-source
            new PCode(Op.NEQ, "NEQ", -1), // NEQ 2 arguments 

            new PCode(Op.CALL, "CALL", 0, postfixPrmBytes: 4), // CALL 30bit-displacement+CM-pages + CPL:4
            new PCode(Op.ENTER, "ENTER", 0, 2, 0), // ENTER 16bit-depth
            new PCode(Op.EXIT, "EXIT", 0, 2, 0), // EXIT 16bit-continue
            new PCode(Op.GOTO, "GOTO", 0, postfixPrmBytes: 4), // GOTO 32bit-displacement

            new PCode(Op.MULTIPUSH, "MULTIPUSH", 0, 2, 0), // MULTIPUSH 16bit-count
            new PCode(Op.RET_FN, "RET_FN", -1),
            new PCode(Op.END, "END", 0)
        };

        /// <summary>
        /// Linear search that compares only the low 15 bits of the word and of each Op value, so
        /// bit 15 never affects the match. An unmatched word yields a NOT_OP entry with delta 0,
        /// which the callers here test for.
        /// </summary>
        public static PCode GetInstruction(int codeWord)
        {
            foreach (var code in asm_set)
            {
                if ((codeWord & 0x7fff) == ((int) code.Code & 0x7fff))
                {
                    return code;
                }
            }

            return new PCode(Op.NOT_OP, "", 0);
        }
        
        /// <summary>
        /// These network methods pass straight through to the Target's network bookkeeping.
        /// </summary>
        public void UpdateNetworkAddress(uint pointer, uint networkNumber)
        {
            this._target.UpdateNetworkAddress(pointer, networkNumber);
        }
        public uint AddNetwork(uint pointer, bool isEntry, bool isMain = false)
        {
            return this._target.AddNetwork(pointer, isEntry, isMain);
        }
        public void InitializeNetworks(int networkCount)
        {
            _target.InitNetworks(networkCount);
        }

        public void FinalProgram()
        {
            this._target.SaveAllNetworks();
        }

        public uint LastPointer => this._target.GetLastPointer();

        /// <summary>
        /// Logs a disassembly of the code from StartPrg up to ProgramCountPointer. It first lists
        /// the network table found through ProgramPointerToPointer: the word at that address is the
        /// count, and the word 4 bytes later is the table address.
        /// </summary>
        public void Decode()
        {
            this.ProgramCounter = this._target.StartPrg;
            uint end = _target.ProgramCountPointer;
            bool labelMode = false;
            uint networkCount = _target.GetCode32(_target.GetCode32(_target.ProgramPointerToPointer));
            uint networkTable = _target.GetCode32(_target.GetCode32(_target.ProgramPointerToPointer) + 4U);
            this._logger.WriteLine("---------------------------------------------");
            this._logger.WriteLine($"Network count={networkCount}");
            // Each table entry is 4 bytes, so entry i is read at networkTable + 4*i.
            for (int i = 0; i < networkCount; i++)
            {
                this._logger.WriteLine($"Network {i}={_target.GetCode32(Convert.ToUInt32(networkTable + (4 * i))):X}");
            }
            this._logger.WriteLine("---------------------------------------------");
            while (this.ProgramCounter < end)
            {
                var code = NextCode();
                // Words at or above Target.MaskCommand are opcodes; smaller words are printed as
                // data cells, such as operands written ahead of an opcode.
                if (code >= Target.MaskCommand)
                {
                    // program code
                    var pCode = GetInstruction(code);
                    // An unrecognised opcode ends the dump without reading further.
                    if (pCode.Code == Op.NOT_OP)
                    {
                        return;
                    }

                    // After data cells the opcode continues the same line, so its address is not
                    // printed again; ProgramCounter - 2 is the address of the word just read.
                    if (labelMode)
                    {
                        this._logger.Write($" {pCode.Name} ");
                    }
                    else
                    {
                        this._logger.Write($"0x{this.ProgramCounter-2:X}: {pCode.Name} ");
                    }

                    labelMode = false;
                    // Postfix operands are consumed here so they are not read as opcodes or cells.
                    if (pCode.PostfixPrmBytes == 4)
                    {
                        uint data = NextCode32();
                        this._logger.WriteLine($"0x{data:X}");
                    }
                    else if (pCode.PostfixPrmBytes == 2)
                    {
                        ushort oper = NextCode();
                        this._logger.WriteLine($"0x{oper:X}");
                    }
                    this._logger.WriteLine("");
                }
                else
                {
                    // cell data
                    if (labelMode)
                    {
                        this._logger.Write($"{code:X} ");
                    }
                    else
                    {
                        this._logger.Write($"0x{ProgramCounter - 2:X}: 0x{code:X} ");
                    }
                    // Marks that the line already has an address, so later cells and the next
                    // opcode append to it.
                    labelMode = true;
                }
            }
        }

        /// <summary>
        /// Reads one 16-bit word at ProgramCounter and advances by 2; NextCode32 does the same for
        /// 4 bytes.
        /// </summary>
        private ushort NextCode()
        {
            ushort val = this._target.GetCode(this.ProgramCounter);
            this.ProgramCounter += 2;
            return val;
        }

        private uint NextCode32()
        {
            uint val = this._target.GetCode32(this.ProgramCounter);
            this.ProgramCounter += 4;
            return val;
        }
    }


}
