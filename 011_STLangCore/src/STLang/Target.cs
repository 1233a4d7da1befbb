/*
 * Builds a compiled program image byte by byte. Target keeps three growable byte areas (constant,
 * input and output) and writes through Push, which returns a 32-bit pointer with the area in the
 * top three bits and the byte index in the low 29. A constructor first lays out a fixed header
 * with PreAllocate. Code generation then appends opcodes with AddOp, global variable descriptors
 * with AllocateVariable and network entry points through InitNetworks and AddNetwork.
 * GetNetworksArea finally appends the network table and copies out the code range; header slots
 * reserved early are patched in place along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLang.Logging;

namespace Jalmenex.STLang
{
    /// <summary>
    /// Descriptor word stored after each global variable's pointer word; GetValue packs the
    /// attributed fields into 32 bits, lowest bits first.
    /// </summary>
    public struct VariableT
    {
        [BitfieldLength(7)]
        public int VariableSize;

        [BitfieldLength(1)]
        public int MustBeZero;

        [BitfieldLength(3)]
        public int Type;

        [BitfieldLength(5)]
        public int Reserv;

        [BitfieldLength(15)]
        public int ArraySize;

        [BitfieldLength(1)]
        public int MustBeZero2;

        public uint GetValue()
        {
            var startBit = new int();
            var commonValue = new int();

            // Fields are packed in the order GetFields yields them, each shifted past the widths
            // before it. In declaration order this puts VariableSize in bits 0-6, Type in bits
            // 8-10 and ArraySize in bits 16-30. Values are not masked, so each must fit its width.
            // Example: new VariableT(4, 0, 3) gives 4 | 3 << 16 = 0x00030004.
            foreach (var fieldInfo in typeof(VariableT).GetFields())
            {
                foreach (var att in fieldInfo.GetCustomAttributes(typeof(BitfieldLengthAttribute), false))
                {
                    commonValue |= Convert.ToInt32(fieldInfo.GetValue(this)) << startBit;
                    startBit += Convert.ToInt32(((BitfieldLengthAttribute)att).Length);
                }
            }

            // Convert.ToUInt32 throws OverflowException when bit 31 ends up set, so MustBeZero2
            // must stay 0 and ArraySize must stay below 32768.
            return Convert.ToUInt32(commonValue);
        }

        public VariableT(uint var_sz, int typ, uint array_sz)
        {
            VariableSize = Convert.ToInt32(var_sz);
            Type = typ;
            ArraySize = Convert.ToInt32(array_sz);
            MustBeZero = MustBeZero2 = Reserv = 0;
        }
    }

    public class Target
    {
        /// <summary>
        /// ORed into every opcode word that AddOp writes, so operation 0x12 is stored as 0x8012.
        /// </summary>
        public const ushort MaskCommand = 0x8000;
        /// <summary>
        /// Strips the area bits from a pointer returned by Push, leaving the byte index.
        /// </summary>
        private const UInt32 _maskPointerToIndex = 0x1FFFFFFF;
        private const UInt32 _maskIndexToRomPointer = 0x80000000;

        /// <summary>
        /// The constant area holds the header, descriptors, code and network table; _dataI and
        /// _dataQ are the In and Out areas. Push grows them through a ref, so these fields are
        /// replaced when they grow.
        /// </summary>
        private byte[] _dataF;
        private byte[] _dataI;
        private byte[] _dataQ;
        /// <summary>
        /// Next free byte offset in each area, indexed by the Area value. AllocateVariable advances
        /// it by 4 bytes per scalar or per array element.
        /// </summary>
        private UInt32[] _freeVariablesPointer = new uint[4];
        /// <summary>
        /// Points to the 2-byte global variable count in the header; _currentVariablesCount holds
        /// the same count.
        /// </summary>
        private UInt32 _variablesCountPointer;
        private UInt32 _currentVariablesCount;
        /// <summary>
        /// Header slot that receives the low 16 bits of the END opcode's position.
        /// </summary>
        private UInt32 _sizePointer;
        private UInt32 _globalVariablesInitPointer;
        private UInt32 _functionBlockInitPointer;
        private readonly ILogger _logger;

        public UInt32 MaxStack { get; set; } = 128;
        /* start address of whole network program*/
        public UInt32 StartPrg { get; set; }
        /* end  address of whole network program*/
        public UInt32 EndPrg { get; set; }

        public UInt32 GlobalVariablesInitPointer
        {
            get => _globalVariablesInitPointer;
            private set => _globalVariablesInitPointer = value;
        }

        private UInt32[] _programArray;
        public UInt32[] ProgramArray
        {
            get => _programArray;
            private set => _programArray = value;
        }

        /// <summary>
        /// Pointer to the network count written by SaveAllNetworks; it is 0 before that.
        /// </summary>
        public UInt32 ProgramCountPointer { get; private set; } = 0;

        /// <summary>
        /// Sizes of memory for program execution in bytes
        /// </summary>
        /// <remarks>
        /// 0 - areaMaxStackSize
        /// 1 - areaStackSize
        /// 2 - areaDataSize
        /// 3 - areaExternalDataSize
        /// 4 - areaISSDataSize
        /// </remarks>
        public ushort[] DefaultAreaSizes { get; } = new ushort[5] { 128, 128, 1024, 128, 128 };

        public UInt32 AddOp(Op operation)
        {
            // The opcode is written as 2 bytes, low byte first, and the returned pointer is its
            // position. StartPrg keeps the first opcode's pointer.
            UInt16 _op = Convert.ToUInt16(Convert.ToInt32(operation) | MaskCommand);
            UInt32 offset = Push(_op, 2);
            _logger.WriteLine(string.Format(" -> {0:X}  {1}", offset, Convert.ToString(operation)));

            if (StartPrg == 0)
                StartPrg = offset;
            // END also records its own position, as 16 bits in a 4-byte slot, in the header size
            // slot. EndPrg always names the second byte of the last op written by this overload,
            // and GetNetworksArea keeps code up to and including it.
            if (operation == Op.END)
            {
                Push((offset & 0xFFFF), 4, Area.Constant, _sizePointer);
            }
            EndPrg = offset + 1;
            return offset;
        }

        /// <summary>
        /// gets a last Pointer 
        /// </summary>
        public UInt32 GetLastPointer()
        {
            // Combines the current constant-area length, which is the index the next appended byte
            // will get, with bit 31 set.
            return Convert.ToUInt32(_dataF.Length | _maskIndexToRomPointer);
        }

        /// <summary>
        ///  for conversations with 2byte PARAM and 16bit OPERATION in two different formats
        /// </summary>
        /// <param name="operation">16 bit - 2 byte</param>
        /// <param name="prm">16 bit 2 - byte</param>
        /// <param name="prefix">Format A - prm, Op. Format B - Op , prm</param>
        /// <returns>Address of first byte of whole command</returns>
        public UInt32 AddOp(Op operation, ushort prm, bool prefix = true)
        {
            // Format A writes the parameter first, so both the returned pointer and StartPrg point
            // at the parameter. Either form takes 4 bytes.
            if (prefix)
            {
                var prmPointer = Push(prm, 2);
                ushort _op = Convert.ToUInt16(Convert.ToInt16(operation) | MaskCommand);
                Push(_op, 2);
                _logger.WriteLine(string.Format(" -> {0:X}  u16/{1:x}/ {2}", prmPointer, prm, Convert.ToString(operation)));
                if (StartPrg == 0)
                    StartPrg = prmPointer;
                return prmPointer;
            }
            else
            {
                var _op = Convert.ToUInt16(Convert.ToInt16(operation) | MaskCommand);
                var offset = Push(_op, 2);
                if (StartPrg == 0)
                    StartPrg = offset;
                var prmPointer = Push(prm, 2);
                _logger.WriteLine(string.Format(" -> {0:X} {1} u16|{2:x}|  ", prmPointer, Convert.ToString(operation), prm));
                return offset;
            }
        }

        /// <summary>
        ///  for U32 conversations with 4byte PARAM and 16bit OPERATION in two different formats
        /// </summary>
        /// <param name="operation">16 bit - 2 byte</param>
        /// <param name="prm">32 bit 4 - byte</param>
        /// <param name="prefix">Format A - prm32, Op. Format B - Op , prm32</param>
        /// <returns>Address of first byte of whole command</returns>
        public UInt32 AddOp(Op operation, UInt32 prm, bool prefix = false)
        {
            // This overload is picked over the 16-bit one when the argument is a uint, e.g. 0u.
            // Without a prefix it writes the opcode and then the 4-byte parameter, 6 bytes in all,
            // and returns the opcode's pointer. In prefix mode StartPrg takes the opcode's
            // pointer, while the parameter's pointer is returned.
            if (prefix)
            {
                var prmPointer = Push(prm, 4);
                var _op = Convert.ToUInt16(Convert.ToInt16(operation) | MaskCommand);
                var offset = Push(_op, 2);
                if (StartPrg == 0)
                    StartPrg = offset;
                _logger.WriteLine(string.Format(" -> {0:X} u32/{1:x}/ {2}", prmPointer, prm, Convert.ToString(operation)));
                return prmPointer;
            }
            else
            {
                var _op = Convert.ToUInt16(Convert.ToInt16(operation) | MaskCommand);
                var offset = Push(_op, 2);
                if (StartPrg == 0)
                    StartPrg = offset;
                Push(prm, 4);
                _logger.WriteLine(string.Format(" -> {0:X} {1} u32/{2:x}/  ", offset, Convert.ToString(operation), prm));
                return offset;

            }
        }

        public UInt16 GetCode(UInt32 src)
        {
            // Reads a little-endian 16-bit word from the constant area, whatever area bits src
            // carries. Example: bytes 0x34, 0x12 give 0x1234.
            UInt32 addr = (src & _maskPointerToIndex);
            return Convert.ToUInt16((_dataF[addr + 1] << 8) | _dataF[addr]);
        }
        public UInt32 GetCode32(UInt32 src)
        {
            // Reads 32 bits the same way, with the byte at addr the lowest and the byte at addr +
            // 3 the highest.
            UInt32 addr = (src & _maskPointerToIndex);
            UInt32 code32;
            code32 = Convert.ToUInt32(_dataF[addr + 3]) << 8;
            code32 = (code32 | _dataF[addr + 2]) << 8;
            code32 = (code32 | _dataF[addr + 1]) << 8;
            return _dataF[addr] | code32;
        }
        /// <summary>
        ///  Pushes values into the area of bytes specified in the business logic embedded file, 
        ///  updates the file and returns the address of pushed value
        /// </summary>
        /// <param name="src">changable value</param>
        /// <param name="size">size of changeble value</param>
        /// <param name="type">Type of changeble value</param>
        /// <param name="specPre">Usually this pointer to address</param>
        /// <returns>pointer to address of pushed value</returns>
        public UInt32 Push(UInt32 src, byte size, Area type = Area.Constant, UInt32 specPre = 0xFFFFFFFF)
        {
            // Appends to an area unless specPre is given. With specPre the bytes overwrite an
            // existing spot, the area comes from specPre's top three bits and the type argument is
            // ignored.
            bool alloc = true;
            UInt32 _pointer32 = 0;
            byte[] placeholder = { 1, 2 };
            // areaData is a ref local, so Array.Resize below replaces the chosen field itself; the
            // placeholder only gives the ref a starting target.
            ref byte[] areaData = ref placeholder;

            // Only 1, 2 or 4 bytes are accepted.
            if (size > 4 || size == 0 || size == 3)
                throw new Exception("Bad size");

            if (specPre != 0xFFFFFFFF)
            {
                _pointer32 = specPre & _maskPointerToIndex;
                type = (Area)Convert.ToByte((specPre >> 29) & 0x7);
                alloc = false;
            }
            else
                _pointer32 = 0xFFFFFFFF;

            switch (type)
            {
                case Area.Constant: areaData = ref _dataF; break;
                case Area.In: areaData = ref _dataI; break;
                case Area.Out: areaData = ref _dataQ; break;
                default:
                    throw new Exception("Unknown area");
            }

            if (alloc)
                Array.Resize<byte>(ref areaData, areaData.Length + size);

            // _pointer32 becomes the exclusive end of the bytes to write: the new area length when
            // appending, or specPre's index plus size when patching.
            if (_pointer32 == 0xFFFFFFFF)
                _pointer32 = Convert.ToUInt32(areaData.Length);
            else
                _pointer32 += size;
            // Values are stored little-endian, lowest byte at the lowest index. For sizes 1 and 2,
            // src must fit in that many bytes, or Convert.ToByte throws OverflowException.
            switch (size)
            {
                case 1:
                    areaData[_pointer32 - 1] = Convert.ToByte(src);
                    break;
                case 2:
                    areaData[_pointer32 - 1] = Convert.ToByte(src >> 8);
                    areaData[_pointer32 - 2] = Convert.ToByte(src & 0xFF);
                    break;
                case 4:
                    areaData[_pointer32 - 1] = Convert.ToByte((src >> 24) & 0xFF);
                    areaData[_pointer32 - 2] = Convert.ToByte((src >> 16) & 0xFF);
                    areaData[_pointer32 - 3] = Convert.ToByte((src >> 8) & 0xFF);
                    areaData[_pointer32 - 4] = Convert.ToByte(src & 0xFF);
                    break;
                default: throw new Exception("Wrong data size");
            }
            // The pointer is built from the area length minus size, so it names appended bytes.
            // For a patch it equals the patched spot only when that spot ends the area, as in
            // PreAllocate's first call on the 4-byte area, which returns index 0.
            return (((Convert.ToUInt32(type)) << 29) + Convert.ToUInt32(((areaData.Length - size) & _maskPointerToIndex)));
        }

        /// <summary>
        /// Pointer to the program start address in final package
        /// </summary>
        public UInt32 ProgramPointerToPointer { get; private set; } = 0;

        public void InitNetworks(int networkCount)
        {
            // AddNetwork writes slots 0 and 1 directly, so networkCount must be at least 2. The
            // function block init record is also written here.
            ProgramArray = new uint[networkCount];  // root + main
            AllocateFunctionBlock(0, true);
        }

        public void UpdateNetworkAddress(uint codePointer, uint networkNumber)
        {
            // Network numbers outside the array are ignored.
            if (ProgramArray.Length > networkNumber)
            {
                ProgramArray[networkNumber] = codePointer;
            }
        }

        /// <summary>
        /// Addresses of all networks in program
        /// </summary>
        /// <returns>Number of new Network</returns>
        public UInt32 AddNetwork(UInt32 codePointer, bool isEntryPoint, bool isMain)
        {
            // Requires InitNetworks first. Other networks are appended, so after InitNetworks(2)
            // the first one gets number 2.
            if (isEntryPoint)
            {
                ProgramArray[0] = codePointer;
                return 0;
            }
            else if (isMain)
            {
                ProgramArray[1] = codePointer;
                return 1;
            }
            else
            {
                Array.Resize<uint>(ref _programArray, ProgramArray.Length + 1);
                ProgramArray[ProgramArray.Length - 1] = codePointer;
                return Convert.ToUInt32(ProgramArray.Length - 1);
            }
        }

        /// <summary>
        /// Equals the number the next appended network would receive, and 0 before InitNetworks.
        /// </summary>
        public uint CurrentNetworkNumber => ProgramArray == null ? 0 : Convert.ToUInt32(ProgramArray.Length);

        public void SaveAllNetworks()
        {
            // Appends the network table: a 2-byte count and 2 zero bytes, a 4-byte pointer to the
            // first entry, then one 4-byte pointer per network. The header slot reserved in
            // PreAllocate is patched to point at the count, and the placeholder is patched once
            // entry 0 is written. Each call appends another table.
            ProgramCountPointer = Push(Convert.ToUInt16(ProgramArray.Length), 2);
            Push(0, 2);
            Push(ProgramCountPointer, 4, Area.Constant, ProgramPointerToPointer);
            var arrayStartPointer = Push(0, 4);

            for (int i = 0; i < ProgramArray.Length; i++)
            {
                var networkPointer = Push(ProgramArray[i], 4);
                if (i == 0)
                {
                    Push(networkPointer, 4, Area.Constant, arrayStartPointer);
                }
            }
        }

        public IEnumerable<byte> DataF => _dataF;

        public Dictionary<string, string> MapInputs { get; } = new Dictionary<string, string>();

        public Dictionary<string, string> MapOutputs { get; } = new Dictionary<string, string>();

        /// <summary>
        ///  Creation of final program and data packet
        /// </summary>
        public Target()
        {
            PreAllocate(4);
            _logger = EmptyLogger.Instace;
        }

        /* Get compiled all networks except root*/
        /// <summary>
        /// resulted program
        /// </summary>
        /// <returns>
        /// programSize - compiled program
        /// .ProgramSize - program size for saving to file 
        /// .MaxStack - allocation from start to finish of this program
        /// </returns>
        public CompiledNetworks GetNetworksArea(SymbolTable table)
        {
            if (table == null)
                throw new ArgumentNullException(nameof(table));

            if (ProgramArray.Length <= 1)
            {
                throw new InvalidOperationException("Length <= 1");
            }
            // SaveAllNetworks extends _dataF itself. The copy made below keeps only the code
            // range, so the table bytes are not in the returned data.
            SaveAllNetworks();

            List<UInt32> networkPointers = new List<UInt32>(ProgramArray);
            networkPointers.RemoveAt(0); //remove 0 root network
            var localPointers = networkPointers.ToArray();

            // Pointers are made relative to network 1, with the root dropped. Both carry the same
            // area bits, which the subtraction cancels. Example: networks at 0x28 and 0x40 with
            // EndPrg 0x5F give [0, 0x18] and data bytes 0x28 to 0x5F inclusive, 56 bytes.
            var offsetPrg = localPointers[0];
            for (int i = 0; i < localPointers.Length; i++)
            {
                localPointers[i] -= offsetPrg;
            }
            offsetPrg &= 0xFFFF;

            var dataFList = new List<byte>(_dataF);
            dataFList.RemoveRange(Convert.ToInt32(EndPrg & 0xFFFF) + 1, (dataFList.Count - (1 + Convert.ToInt32(EndPrg & 0xFFFF))));
            dataFList.RemoveRange(0, Convert.ToInt32(offsetPrg));
            var dataF = dataFList.ToArray();

            // MaxUsedStack may report 0xFFFFFFFF while a network is unresolved, so all networks
            // are queried again, for up to ProgramArray.Length passes, until none is unresolved. A
            // network number with no procedure ends the loop at once, leaving unqueried entries as
            // they are.
            var maxStack = new UInt32[ProgramArray.Length - 1];
            var passesLeft = ProgramArray.Length;
            var unresolved = false;
            while ((passesLeft--) > 0)
            {
                unresolved = false;
                for (int i = 1; i < ProgramArray.Length; i++)
                {
                    var network = table.FindNetworkByNumber(i);
                    if (network != null)
                    {
                        maxStack[i - 1] = network.MaxUsedStack();
                    }
                    else
                    {
                        passesLeft = 0;
                        break;
                    }
                    unresolved |= (maxStack[i - 1] == 0xFFFFFFFF);
                }
                if (!unresolved)
                    break;
            }

            var maxRam = new UInt32[ProgramArray.Length];

            return new CompiledNetworks(localPointers, dataF, maxStack, maxRam);
        }


        /// <summary>
        /// Target provides core tools for work with outside world, esspecialy with main project plc (Visual logic inside)
        /// </summary>
        /// <param name="inputs">Inputs are analog to function block inputs and need for mapping between native programming language and PLC</param>
        /// <param name="outputs">Outputs are analog to function block inputs and need for mapping between native programming language and PLC</param>
        public Target(Dictionary<string, string> inputs, Dictionary<string, string> outputs, ILogger logger)
        {
            // These maps replace the empty initial ones; SymbolTable.OpenScope turns their keys
            // into global in/out variables.
            _logger = logger;
            MapInputs = inputs;
            MapOutputs = outputs;
            PreAllocate(4);
        }

        public void PreAllocate(int fAreaSize)
        {
            // Resets all areas: In and Out start as 1024 zero bytes and the constant area as
            // fAreaSize bytes. The first Push below overwrites those bytes in place at index 0
            // without growing the area.
            _dataQ = new byte[1024];
            _dataI = new byte[1024];
            _dataF = new byte[fAreaSize];

            _sizePointer = Push(0, 4, Area.Constant, (Convert.ToUInt32(Area.Constant) << 29) | (1024 * 0));
            // The rest of the header is appended as 4-byte slots at offsets 4, 8, 12, 16, 20, 24,
            // 28 and 32. The 2-byte variable count follows at 36 with 2 padding bytes, 40 bytes in
            // all when fAreaSize is 4.
            var pointerMaxStackSize = Push(0, 4);
            var pointerAreaStackSize = Push(0, 4);   //4
            var pointerAreaDataSize = Push(0, 4);
            var pointerExternalDataSize = Push(0, 4);    //8
            _globalVariablesInitPointer = Push(0, 4);
            Push(0, 4);
            _functionBlockInitPointer = Push(0, 4);
            // Placeholder for the network table pointer, later overwritten by SaveAllNetworks.
            ProgramPointerToPointer = Push(0xBBFFAAFF, 4);
            _variablesCountPointer = Push(0, 2);
            Push(0, 2);
            // The slot at offset 4 is patched to hold the pointer to the variable count.
            Push(_variablesCountPointer, 4, Area.Constant, pointerMaxStackSize);
            _currentVariablesCount = 0;
        }

        /// <summary>
        ///  Allocate memory in global array
        ///  The first varibles are Booleans, firstly allocated during initialization
        ///  the second varible are Float and UInts, allocated after Booleans allocation
        ///  the divided by this two blocks are made out of 16 bits boundaries
        /// </summary>
        /// <returns>Relative address for variable addressing</returns>
        public UInt32 AllocateVariable(UInt32 variableSize, uint[] defaultValue, bool isGlobal, ref ushort variableNumber, uint arraySize, Area ar = Area.Temp)
        {
            var result_addr = new UInt32();
            var increment = 0;
            // A global gets an 8-byte descriptor in the constant area: a pointer word with the
            // area in the top three bits and that area's next free offset, then a VariableT word.
            // Example: the first scalar in an area with free offset 0 gets offset 0 and moves it
            // to 4, while an array of 3 would move it to 12. The returned address is that of the
            // pointer word.
            if (isGlobal)
            {
                result_addr = Push(((Convert.ToUInt32(ar) << 29) | _freeVariablesPointer[(int)ar]), 4);

                VariableT variable = new VariableT(4, 0, arraySize);
                Push(variable.GetValue(), 4);

                if (arraySize > 0)
                {
                    _freeVariablesPointer[(int)ar] += 4 * arraySize;
                }
                else
                {
                    _freeVariablesPointer[(int)ar] += 4;
                }

                // The variable takes the current count as its number, and the header count slot is
                // then rewritten with the new total.
                variableNumber = Convert.ToUInt16(_currentVariablesCount++);
                Push(_currentVariablesCount, 2, Area.Constant, _variablesCountPointer);
            }
            else
            {
                if (defaultValue == null)
                {
                    // && binds before ||, so a scalar (arraySize 0) emits one zero STACK_LOAD and
                    // an array emits one per element. 0u picks the 32-bit AddOp overload, so each
                    // load is 6 bytes. The address of the last load is returned.
                    while (arraySize == 0 && increment == 0 || increment < arraySize)
                    {
                        result_addr = AddOp(Op.STACK_LOAD, 0u, false);
                        increment++;
                    }
                }
                else
                {
                    // With defaults, the first load's address is returned, and the loads follow
                    // the defaults in order, padded with zeros up to arraySize. Example: arraySize
                    // 4 with {1, 2} emits 1, 2, 0, 0. An empty default list with arraySize 0 emits
                    // nothing and returns 0xFFFFFFFF.
                    result_addr = 0xFFFFFFFF;
                    foreach (var def_val in defaultValue)
                    {
                        increment++;
                        if (result_addr == 0xFFFFFFFF)
                            result_addr = AddOp(Op.STACK_LOAD, def_val, false);
                        else
                        {
                            AddOp(Op.STACK_LOAD, def_val, false);
                        }
                    }

                    while (increment < arraySize)
                    {
                        AddOp(Op.STACK_LOAD, 0u, false);
                        increment++;
                    }
                }
            }
            return result_addr;
        }

        private void AllocateFunctionBlock(int size, bool isLast)
        {
            // Writes a 2-byte zero word, points the header's function block slot at it and appends
            // a 2-byte zero count. Only the last-block case is handled; any other call throws.
            if (isLast)
            {
                var functionBlockInit = Push((0), 2);
                Push(functionBlockInit, 4, Area.Constant, _functionBlockInitPointer);
                Push(0, 2);     // FB initial data count
                // Possible initialization of variables follows
            }
            else
                throw new Exception("need support for AllocFB");
        }
    }
}
