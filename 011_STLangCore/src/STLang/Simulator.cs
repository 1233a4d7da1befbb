/*
 * Runs compiled p-code from a Target on a stack machine, keeping global variables outside the
 * stack in one list of 32-bit words per variable. The constructor builds those lists from the
 * symbol table's top scope and from optional start values, then locates the table of code
 * addresses that calls and jumps index into. StepPCode decodes the 16-bit word at the program
 * counter and steps over words without the command bit. Most commands read those skipped operand
 * words just behind the counter, while a few read an inline operand after themselves. Every
 * handler works on the shared _stack, the globals and the counter and returns a result code. Run
 * and RunSingleNetwork repeat StepPCode until a non-OK result or a step limit, holding all values,
 * including floats and booleans, as raw uint bit patterns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Jalmenex.STLang.Logging;

namespace Jalmenex.STLang
{
    /// <summary>
    /// One instance holds the state of a single execution; Run continues from wherever the counter
    /// stands and resets nothing, so a fresh instance is needed to start over.
    /// </summary>
    public class Simulator
    {
        /// <summary>
        /// Byte address of the current 16-bit code word. A plain step advances it by 2, and
        /// instructions with a 32-bit inline operand advance it by 6.
        /// </summary>
        private uint _programCounter;
        /// <summary>
        /// Base address of a table of 32-bit code addresses, 4 bytes per entry; Call indexes it
        /// with its function number, Goto and JumpNot with the low half of their label.
        /// </summary>
        private uint _networkPointer;
        private readonly Target _target;
        private readonly SymbolTable _table;
        private readonly ILogger _logger;
        /// <summary>
        /// Parallel to _globalVariablesNames: one list per global, with one element for a scalar
        /// and one per index for an array. Memory operands in the code are used directly as indexes
        /// into this outer list.
        /// </summary>
        private readonly List<List<uint>> _globalVariablesValues = new List<List<uint>>();
        private readonly List<Obj> _globalVariablesNames = new List<Obj>();
        /// <summary>
        /// Set by RunSingleNetwork; it makes a RET_FN at call depth zero end the run instead of
        /// returning.
        /// </summary>
        private bool _isSimulatingSingleNetwork;
        /// <summary>
        /// Number of CALLs not yet matched by a RET_FN; StepPCode uses zero to recognise the
        /// network's own return in single network mode.
        /// </summary>
        private int _callDepth;
        /// <summary>
        /// High-water mark of the stack, sampled at the start of each step before the instruction
        /// runs, so growth from the final instruction is not counted.
        /// </summary>
        public int MaxSP { get; private set; }
        /// <summary>
        /// Holds operands and also the return addresses pushed by Call. It is not readonly because
        /// StackStack and RunSingleNetwork replace the instance.
        /// </summary>
        private Stack<uint> _stack = new Stack<uint>();

        /// <summary>
        /// Function numbers of active calls, pushed by Call and popped on return; RunSingleNetwork
        /// seeds it with the network number.
        /// </summary>
        public Stack<int> CallingFunctionStack { get; } = new Stack<int>();


        public Simulator(Target target, SymbolTable table, Dictionary<string, string> globalVariablesNamesToValues, ILogger logger = null)
        {
            _target = target;
            _programCounter = _target.StartPrg;
            _table = table;
            _logger = logger ?? EmptyLogger.Instace;
            // Walks the top scope's linked list of locals; only entries with a non-zero Address
            // become globals, so list positions count only those entries.
            var variable = _table.TopScope.Locals;
            while (variable != null)
            {
                if (variable.Address == 0)
                {
                    variable = variable.Next;
                    continue;
                }
                _globalVariablesNames.Add(variable); 
                _globalVariablesValues.Add(new List<uint>());
                if (variable.IsArray)
                {
                    // Array length is upper minus lower bound plus one, so bounds 1..5 give 5
                    // elements; defaults shorter than that are padded with zeros.
                    for (int i = 0; i < 1 + variable.ArrayUpperBound - variable.ArrayLowerBound; ++i)
                    {
                        if (variable.DefaultValue != null && i < variable.DefaultValue.Length)
                            _globalVariablesValues[_globalVariablesValues.Count - 1].Add(variable.DefaultValue[i]);
                        else
                            _globalVariablesValues[_globalVariablesValues.Count - 1].Add(0);
                    }
                }
                else if (variable.DefaultValue != null)
                {
                    // A scalar with a default takes only its first default word.
                    _globalVariablesValues[_globalVariablesValues.Count - 1].Add(variable.DefaultValue[0]);
                }
                else
                {
                    _globalVariablesValues[_globalVariablesValues.Count - 1].Add(0);

                }
                // A start value supplied by name overrides the default, but only element 0 is
                // written, and only Integer, Boolean and Real types are handled; other types keep
                // their defaults.
                if (globalVariablesNamesToValues != null && globalVariablesNamesToValues.TryGetValue(variable.Name, out var valueString))
                {
                    switch (variable.Type)
                    {
                        case StType.Integer:
                            // Parsed as a signed 64-bit number with the current culture and
                            // truncated to 32 bits, so "-1" is stored as 0xFFFFFFFF.
                            _globalVariablesValues[_globalVariablesValues.Count - 1][0] = (uint)Convert.ToInt64(valueString);
                            break;
                        case StType.Boolean:
                            // Convert.ToBoolean accepts "True" or "False" in any letter case and
                            // stores 1 or 0.
                            _globalVariablesValues[_globalVariablesValues.Count - 1][0] = Convert.ToUInt32(Convert.ToBoolean(valueString));
                            break;
                        case StType.Real:
                            // Parsed with the invariant culture, so the decimal separator is
                            // always a dot; the float's bit pattern is what gets stored.
                            var real = Convert.ToSingle(valueString, NumberFormatInfo.InvariantInfo);
                            if (!float.IsNaN(real) && !float.IsInfinity(real))
                                _globalVariablesValues[_globalVariablesValues.Count - 1][0] = BitConverter.ToUInt32(BitConverter.GetBytes(real), 0);
                            else
                                throw new Exception("got nan");
                            break;
                    }
                }
                variable = variable.Next;
            }
           // Double indirection: reads a 32-bit address at ProgramPointerToPointer, then reads the
           // 32-bit value 4 bytes past it to get the table base.
           _networkPointer = _target.GetCode32(_target.GetCode32(_target.ProgramPointerToPointer) + 4);

        }

        private SimualtionResult End() => SimualtionResult.EndPrg;

        /// <summary>
        /// Pops the return address pushed by Call into the counter; if Exit has run first, that
        /// address is back on top above the results.
        /// </summary>
        private SimualtionResult ReturnFromFunction()
        {
            if (_stack.Count == 0)
                return SimualtionResult.StackSubzero;
            _programCounter = _stack.Pop();
            CallingFunctionStack.Pop();
            return SimualtionResult.OK;
        }

        private SimualtionResult Drop()
        {
            if (_stack.Count == 0)
                return SimualtionResult.StackCorruption;
            _stack.Pop();
            // A one-word instruction: the counter moves past the opcode only.
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        private SimualtionResult Dup()
        {
            if (_stack.Count == 0)
                return SimualtionResult.StackCorruption;
            var tmp = _stack.Pop();
            _stack.Push(tmp);
            _stack.Push(tmp);
            _programCounter += 2;
            return SimualtionResult.OK;

        }

        private SimualtionResult Swap()
        {
            if (_stack.Count < 2)
                return SimualtionResult.StackCorruption;
            var tmp1 = _stack.Pop();
            var tmp2 = _stack.Pop();
            _stack.Push(tmp1);
            _stack.Push(tmp2);
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// A zero condition jumps to the label as Goto does; a non-zero condition skips the opcode
        /// and its 4-byte label (6 bytes). The condition is popped in both cases.
        /// </summary>
        private SimualtionResult JumpNot()
        {
            if (Convert.ToBoolean(_stack.Pop()) == false)
            {
                uint label = _target.GetCode32(_programCounter + 2);
                // The label's low 16 bits select a table entry and its high 16 bits are added to
                // that entry, so label 0x00100002 jumps to the address at _networkPointer + 8 plus
                // 0x10.
                _programCounter = _target.GetCode32(_networkPointer + 4u * (label & 0xFFFF)) + ((label >> 16) & 0xFFFF);
            }
            else
            {
                _programCounter += 6;
            }
            return SimualtionResult.OK;
        }

        private SimualtionResult Goto()
        {
            uint label = _target.GetCode32(_programCounter + 2);
            _programCounter = _target.GetCode32(_networkPointer + 4u * (label & 0xFFFF)) + ((label >> 16) & 0xFFFF);
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Return address is the counter plus 6, past the opcode and a 4-byte operand field,
        /// although only its first 16 bits are read as the function number.
        /// </summary>
        private SimualtionResult Call()
        {
            _stack.Push(_programCounter+6);
            ushort fnAddr = _target.GetCode(_programCounter + 2);
            _programCounter = _target.GetCode32((uint)(_networkPointer + 4 * fnAddr));
            CallingFunctionStack.Push(fnAddr);
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Reads the argument count from the word before the opcode and moves the top value, the
        /// return address, below that many arguments. With count 2, [.. a1 a2 ret] becomes [.. ret
        /// a1 a2], leaving arguments on top for the body.
        /// </summary>
        private SimualtionResult Enter()
        {
            ushort enterArgsCount = _target.GetCode(_programCounter - 2);
            // The stack needs the arguments plus the value above them.
            if (_stack.Count < enterArgsCount + 1)
                return SimualtionResult.StackCorruption;
            var stack = new Stack<uint>();
            if (enterArgsCount != 0)
            {
                var tmp = _stack.Pop();
                for (ushort i = 0; i < enterArgsCount; i++)
                {
                    stack.Push(_stack.Pop());
                }
                _stack.Push(tmp);
                for (ushort i = 0; i < enterArgsCount; i++)
                {
                    _stack.Push(stack.Pop());
                }
            }
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Reverse of Enter: with the result count from the preceding word, it moves the value
        /// below the results back to the top so RET_FN can pop it. With count 1, [.. ret r] becomes
        /// [.. r ret].
        /// </summary>
        private SimualtionResult Exit()
        {
            ushort exitVarsCount = _target.GetCode(_programCounter - 2);
            if (exitVarsCount != 0)
            {
                var tmpStack = new Stack<uint>();
                for (int i = 0; i < exitVarsCount; i++)
                {
                    tmpStack.Push(_stack.Pop());
                }
                var tmp = _stack.Pop();
                for (int i = 0; i < exitVarsCount; i++)
                {
                    _stack.Push(tmpStack.Pop());
                }
                _stack.Push(tmp);
            }
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        private SimualtionResult StackLoad()
        {
            // Pushes the 32-bit literal that follows the opcode, then skips opcode and literal (6
            // bytes).
            _stack.Push(_target.GetCode32(_programCounter + 2));
            _programCounter += 6;
            return SimualtionResult.OK;
        }


        /// <summary>
        /// Pops the top value and writes it over the slot count places below it, so the stack
        /// shrinks by one. With count 3, [.. x b c t] becomes [.. t b c].
        /// </summary>
        private SimualtionResult SPut()
        {
            Stack<uint> tmpVariables = new Stack<uint>();
            ushort count = _target.GetCode(_programCounter - 2);
            if (count != 0)
            {
                var tmp = _stack.Pop();
                for (int i = 0; i < count; i++)
                {
                    tmpVariables.Push(_stack.Pop());
                }
                _stack.Push(tmp);
                // Discards the deepest saved value, the one being overwritten, and restores the
                // other count-1 in their original order.
                tmpVariables.Pop();
                for (int i = 0; i < count - 1; i++)
                {
                    _stack.Push(tmpVariables.Pop());
                }
            }
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Pops one value per element into the global at the operand index, the first popped going
        /// to element 0; this matches Load, which leaves element 0 on top.
        /// </summary>
        private SimualtionResult Save()
        {
            ushort adr = _target.GetCode(_programCounter - 2);
            for (int i = 0; i < _globalVariablesValues[adr].Count; ++i)
            {
                _globalVariablesValues[adr][i] = _stack.Pop();
            }

            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Copies a whole global: destination index two words back, source one word back. A new
        /// list is made so the two globals do not share storage afterwards.
        /// </summary>
        private SimualtionResult MemoryToMemory()
        {
            var destAddr = _target.GetCode(_programCounter - 4);
            var sourceAddr = _target.GetCode(_programCounter - 2);
            if (_globalVariablesValues[destAddr].Count != _globalVariablesValues[sourceAddr].Count)
                return SimualtionResult.ArrayIndexWrong;
            _globalVariablesValues[destAddr] = new List<uint>(_globalVariablesValues[sourceAddr]);
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Copies size stack slots, from positions starting at destination to positions starting at
        /// source, where position 0 is the top (ToArray lists top first).
        /// </summary>
        private SimualtionResult StackStack()
        {
            ushort destination = _target.GetCode(_programCounter - 6);
            ushort source = _target.GetCode(_programCounter - 4);
            ushort size = _target.GetCode(_programCounter - 2);
            var oldstack = _stack.ToArray();
            try
            {
                for (int i = 0; i < size; ++i)
                {
                    oldstack[source + i] = oldstack[destination + i];
                }
            }
            catch (Exception)
            {
                _programCounter += 2;
                return SimualtionResult.StackCorruption;
            }

            // The Stack constructor pushes in enumeration order, so the array is reversed to keep
            // the old top on top.
            Array.Reverse(oldstack);
            _stack = new Stack<uint>(oldstack);
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Pops the value, then the element index, both before the range check, so a bad index
        /// still removes them.
        /// </summary>
        private SimualtionResult RSave()
        {
            var addr = _target.GetCode(_programCounter - 2);
            var val = _stack.Pop();
            var index = _stack.Pop();
            if (index >= _globalVariablesValues[addr].Count)
                return SimualtionResult.ArrayIndexWrong;
            _globalVariablesValues[addr][(int)index] = val;
            _programCounter += 2;
            return SimualtionResult.OK;

        }
        private SimualtionResult Load()
        {
            var adr = _target.GetCode(_programCounter - 2);
            for (int i = _globalVariablesValues[adr].Count - 1; i >= 0; --i)
            {
                _stack.Push(_globalVariablesValues[adr][i]);
            }

            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Checks the index with Peek, so an out-of-range index stays on the stack when
        /// ArrayIndexWrong is returned.
        /// </summary>
        private SimualtionResult RLoad()
        {
            var adr = _target.GetCode(_programCounter - 2);
            if (_stack.Peek() >= _globalVariablesValues[adr].Count)
                return SimualtionResult.ArrayIndexWrong;
            var index = Convert.ToInt32(_stack.Pop());
            _stack.Push(_globalVariablesValues[adr][index]);
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// The attribute is the 32-bit word spanning the two words before the stack position
        /// operand; its high 16 bits give the element count used as the bound.
        /// </summary>
        private SimualtionResult RsGet()
        {
            uint variableAttribute = _target.GetCode32(_programCounter - 6);
            var stackPos = _target.GetCode(_programCounter - 2);
            var array_index = _stack.Pop();
            if (array_index >= ((variableAttribute >> 16) &  0xFFFF) || (stackPos + array_index) == 0)
                return SimualtionResult.ArrayIndexWrong;
            // After the index is popped, slot stackPos + index - 1 from the top is copied; this is
            // slot stackPos + index as counted before the pop. With stackPos 3 and index 1, the
            // fourth value from the top is pushed.
            _stack.Push(_stack.ToArray()[Convert.ToInt32(stackPos + array_index - 1)]);
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Writes into a stack-resident array. Value and index are popped first, so the target is i
        /// = stackPos + index - 2 from the new top, which is the same slot RsGet reads for equal
        /// operands.
        /// </summary>
        private SimualtionResult RsPut()
        {
            Stack<uint> tmpStack = new Stack<uint>();
            var tmp = _stack.Pop();
            var array_index = _stack.Pop();
            uint variableAttribute = _target.GetCode32(_programCounter - 6);
            ushort stackPos = _target.GetCode(_programCounter - 2);
            if ((stackPos + array_index) < 2 || array_index >= ((variableAttribute >> 16) & 0xFFFF))
                return SimualtionResult.ArrayIndexWrong;
            
            // With stackPos 4 and index 1, i is 3: three values are set aside, the fourth is
            // replaced by the value, and the three are restored.
            int i = Convert.ToInt32(stackPos + array_index - 2);
            for (var c = 0; c < i; ++c)
            {
                tmpStack.Push(_stack.Pop());
            }
            _stack.Pop();
            _stack.Push(tmp);
            for (var c = 0; c < i; ++c)
            {
                _stack.Push(tmpStack.Pop());
            }
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Pushes a copy of the slot n places below the top, where 0 duplicates the top.
        /// </summary>
        private SimualtionResult SGet()
        {
            var numOnStack = _target.GetCode(_programCounter - 2);
            _stack.Push(_stack.ToArray()[numOnStack]);
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Reserves stack slots filled with zeros, for example for locals.
        /// </summary>
        private SimualtionResult MultiPush()
        {
            var numberOfPushes = _target.GetCode(_programCounter - 2);
            for (int i = 0; i < numberOfPushes; ++i)
                _stack.Push(0);
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        private SimualtionResult MultiDrop()
        {
            ushort count = _target.GetCode(_programCounter - 2);
            for (int i = 0; i < count; ++i)
                _stack.Pop();

            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// The condition lies deepest, below two choices. A non-zero condition keeps the upper
        /// (right) value and zero keeps the lower (left) one.
        /// </summary>
        private SimualtionResult Sel()
        {
            if (_stack.Count < 3)
                return SimualtionResult.StackCorruption;
            var right = _stack.Pop();
            var left = _stack.Pop();
            if (Convert.ToBoolean(_stack.Pop()))
                _stack.Push(right);
            else
                _stack.Push(left);

            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// The top is the right operand. Arithmetic is unchecked uint, so it wraps: 3 - 5 gives
        /// 0xFFFFFFFE, which Run prints as -2 for an Integer.
        /// </summary>
        private SimualtionResult UintMathOperation(Func<uint, uint, uint> operation)
        {
            if (_stack.Count < 2)
                return SimualtionResult.StackCorruption;
            var right = _stack.Pop();
            var left = _stack.Pop();
            _stack.Push(operation(left, right));
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        private SimualtionResult Add() => UintMathOperation((left, right) => left + right);

        private SimualtionResult Sub() => UintMathOperation((left, right) => left - right);

        private SimualtionResult Mul() => UintMathOperation((left, right) => left * right);

        /// <summary>
        /// Division or remainder by zero pushes 0 instead of throwing.
        /// </summary>
        private SimualtionResult Div() => UintMathOperation((left, right) => right != 0 ? left / right : 0);

        private SimualtionResult Mod() => UintMathOperation((left, right) => right != 0 ? left % right : 0);

        private SimualtionResult Not()
        {
            if (_stack.Count == 0)
                return SimualtionResult.StackCorruption;
            // Pushes 1 for zero and 0 for any non-zero value.
            _stack.Push(Convert.ToUInt32(Convert.ToBoolean(_stack.Pop()) == false));
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        private SimualtionResult ToBit()
        {
            if (_stack.Count == 0)
                return SimualtionResult.StackCorruption;
            // Normalises any non-zero value to 1.
            _stack.Push(Convert.ToUInt32(_stack.Pop() != 0));
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Both operands are popped and converted, with non-zero as true, before the operator runs,
        /// so || and &amp;&amp; never leave an operand on the stack. Results are 1 or 0.
        /// </summary>
        private SimualtionResult BooleanOperation(Func<bool, bool, bool> operation)
        {
            if (_stack.Count < 2)
                return SimualtionResult.StackCorruption;
            var right = Convert.ToBoolean(_stack.Pop());
            var left = Convert.ToBoolean(_stack.Pop());
            _stack.Push(Convert.ToUInt32(operation(left, right)));
            _programCounter += 2;
            return SimualtionResult.OK;

        }

        private SimualtionResult Or() => BooleanOperation((left, right) => left || right);

        private SimualtionResult And() => BooleanOperation((left, right) => left && right);

        private SimualtionResult Xor() => BooleanOperation((left, right) => left ^ right);

        /// <summary>
        /// Compares raw uint values, so two's complement negatives order above positives: -1,
        /// stored as 0xFFFFFFFF, is greater than 1.
        /// </summary>
        private SimualtionResult UintComparsionOperation(Func<uint, uint, bool> operation)
        {
            if (_stack.Count < 2)
                return SimualtionResult.StackCorruption;
            var right = _stack.Pop();
            var left = _stack.Pop();
            _stack.Push(Convert.ToUInt32(operation(left, right)));
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        private SimualtionResult Eq() => UintComparsionOperation((left, right) => left == right);

        private SimualtionResult Gt() => UintComparsionOperation((left, right) => left > right);

        private SimualtionResult Ge() => UintComparsionOperation((left, right) => left >= right);

        private SimualtionResult Lt() => UintComparsionOperation((left, right) => left < right);

        private SimualtionResult Le() => UintComparsionOperation((left, right) => left <= right);

        private SimualtionResult Neq() => UintComparsionOperation((left, right) => left != right);

        private SimualtionResult UIntToFloat()
        {
            if (_stack.Count < 1)
                return SimualtionResult.StackCorruption;
            // Converts the integer's numeric value, not its bits, so 3 becomes 3.0f, whose bit
            // pattern is then pushed.
            _stack.Push(RealToUInt(Convert.ToSingle(_stack.Pop())));
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Reads the top as float bits and truncates toward zero, so 2.7 gives 2. Negatives give 0.
        /// Values too large, and NaN (whose checked cast also throws OverflowException), give
        /// uint.MaxValue.
        /// </summary>
        private SimualtionResult FloatToUInt()
        {
            uint GetValue(float valueAsFloat)
            {
                if (valueAsFloat < 0)
                    return 0;
                else
                {
                    try
                    {
                        return checked((uint)valueAsFloat);
                    }
                    catch (OverflowException)
                    {
                        return uint.MaxValue;
                    }
                }
            }

            if (_stack.Count < 1)
                return SimualtionResult.StackCorruption;
            var operand = UIntToReal(_stack.Pop());
            _stack.Push(GetValue(operand));

            _programCounter += 2;
            return SimualtionResult.OK;
        }

        private SimualtionResult FAbs()
        {
            if (_stack.Count < 1)
                return SimualtionResult.StackCorruption;
            _stack.Push(RealToUInt(Math.Abs(UIntToReal(_stack.Pop()))));

            _programCounter += 2;
            return SimualtionResult.OK;
        }
        /// <summary>
        /// Operands are float bit patterns, the right one on top; the result is pushed back as
        /// bits.
        /// </summary>
        private SimualtionResult FloatMathOperation(Func<float, float, float> operation)
        {
            if (_stack.Count < 2)
                return SimualtionResult.StackCorruption;
            var right = UIntToReal(_stack.Pop());
            var left = UIntToReal(_stack.Pop());
            _stack.Push(RealToUInt(operation(left, right)));
            _programCounter += 2;
            return SimualtionResult.OK;
        }
        private SimualtionResult FAdd() => FloatMathOperation((left, right) => left + right);

        private SimualtionResult FSub() => FloatMathOperation((left, right) => left - right);

        private SimualtionResult FMul() => FloatMathOperation((left, right) => left * right);

        /// <summary>
        /// Computed in double precision and rounded to float.
        /// </summary>
        private SimualtionResult FPow() => FloatMathOperation((left, right) => (float)Math.Pow(left, right));

        /// <summary>
        /// A zero divisor pushes 0.0f instead of an infinity or NaN.
        /// </summary>
        private SimualtionResult FDiv() => FloatMathOperation((left, right) => right != 0 ? left / right : 0);

        /// <summary>
        /// Any comparison with NaN yields 0.
        /// </summary>
        private SimualtionResult FloatComparsionOperation(Func<float, float, bool> operation)
        {
            if (_stack.Count < 2)
                return SimualtionResult.StackCorruption;
            var right = UIntToReal(_stack.Pop());
            var left = UIntToReal(_stack.Pop());
            _stack.Push(Convert.ToUInt32(operation(left, right)));
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        private SimualtionResult Feq() => FloatComparsionOperation((left, right) => left == right);

        private SimualtionResult Fgt() => FloatComparsionOperation((left, right) => left > right);

        private SimualtionResult Fge() => FloatComparsionOperation((left, right) => left >= right);

        private SimualtionResult Flt() => FloatComparsionOperation((left, right) => left < right);

        private SimualtionResult Fle() => FloatComparsionOperation((left, right) => left <= right);

        /// <summary>
        /// The bit position is on top and the number below it; the shift count is taken modulo 32.
        /// With 6 and position 1, 1 is pushed.
        /// </summary>
        private SimualtionResult Extract()
        {
            if (_stack.Count < 2)
                return SimualtionResult.StackCorruption;


            var pos = Convert.ToInt32(_stack.Pop()) ;
            var number = (int)_stack.Pop();
            _stack.Push(Convert.ToUInt32(1 & (number >> pos)));
            _programCounter += 2;
            return SimualtionResult.OK;
        }


        /// <summary>
        /// Pops the bit value (low bit only), then the position (low 5 bits), then the number. With
        /// number 0, position 3 and value 1, 8 is pushed.
        /// </summary>
        private SimualtionResult PutBit()
        {
            if (_stack.Count < 3)
                return SimualtionResult.StackCorruption;

            var value = Convert.ToInt32(_stack.Pop() & 1) ;
            var pos = Convert.ToInt32(_stack.Pop() & 0x1f) ;
            var number = (int)_stack.Pop();
            if (value == 0)
                _stack.Push((uint)(number & ~(1 << pos)));
            else
                _stack.Push((uint)(number | (1 << pos)));
            _programCounter += 2;
            return SimualtionResult.OK;
        }
        /// <summary>
        /// The shift count is on top; C# uses only its low 5 bits, so shifting by 33 shifts by 1.
        /// RShift is logical because the operand is uint.
        /// </summary>
        private SimualtionResult LShift()
        {
            if (_stack.Count < 2)
                return SimualtionResult.StackCorruption;
            var right = (int)_stack.Pop();
            var left = _stack.Pop();
            _stack.Push(left << right);
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        private SimualtionResult RShift()
        {
            if (_stack.Count < 2)
                return SimualtionResult.StackCorruption;
            var right = (int)_stack.Pop();
            var left = _stack.Pop();
            _stack.Push(left >> right);
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Turns a bit index into a one-bit mask, the index taken modulo 32: 5 gives 32.
        /// </summary>
        private SimualtionResult Decode32()
        {
            if (_stack.Count < 1)
                return SimualtionResult.StackCorruption;
            var val = (int)_stack.Pop();
            _stack.Push((uint)(1 << val));
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Inverse of Decode32: pushes the index of the highest set bit. 32 loops 6 times and gives
        /// 5, 40 also gives 5, and both 0 and 1 give 0.
        /// </summary>
        private SimualtionResult Code32()
        {
            if (_stack.Count < 1)
                return SimualtionResult.StackCorruption;
            var val = _stack.Pop();

            uint code = 0;
            for (; val > 0; val >>= 1) code++;
            if (code > 0)
                _stack.Push((code - 1));
            else
                _stack.Push(0);
            _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Executes one instruction. Words without the command bit are operands and are stepped
        /// over, which is how handlers later find them behind the counter.
        /// </summary>
        public SimualtionResult StepPCode()
        {
            var currentCode = _target.GetCode(_programCounter);
            if (_stack.Count > MaxSP)
                MaxSP = _stack.Count;
            if ((currentCode & Target.MaskCommand) > 0)
            {
                var instr = CodeGenerator.GetInstruction(currentCode);
                if (instr.Code == Op.NOT_OP)
                    return SimualtionResult.InvalidPCode;
                // The limit is checked against the stack size before the instruction runs.
                if (_stack.Count > _target.MaxStack)
                    return SimualtionResult.StackTooLarge;
                SimualtionResult result;
                switch (instr.Code)
                {
                    // Depth rises before Call runs, matched by the decrement at RET_FN.
                    case Op.CALL:
                        _callDepth++;
                        result = Call();
                        break;
                    case Op.END:
                         result = End();
                        break;
                    case Op.RET_FN:
                        // In single network mode, a return at depth zero leaves the network's own
                        // code. The top value, which a normal return would use as its address, is
                        // dropped and the run ends.
                        if (_isSimulatingSingleNetwork && _callDepth == 0)
                        {
                            _stack.Pop();
                            return SimualtionResult.EndPrg;
                        }
                        else
                        {
                            _callDepth--;
                            result = ReturnFromFunction();
                            break;
                        }
                    case Op.ENTER:
                        result = Enter();
                        break;
                    case Op.EXIT:
                        result = Exit();
                        break;
                    case Op.L_SHIFT:
                        result = LShift();
                        break;
                    case Op.R_SHIFT:
                        result = RShift();
                        break;
                    case Op.STACK_LOAD:
                        result = StackLoad();
                        break;
                    case Op.SPUT:
                        result = SPut();
                        break;
                    case Op.SAVE:
                        result = Save();
                        break;
                    case Op.LOAD:
                        result = Load();
                        break;
                    case Op.MULTIPUSH:
                        result = MultiPush();
                        break;
                    case Op.MULTI_DROP:
                        result = MultiDrop();
                        break;
                    case Op.SGET:
                        result = SGet();
                        break;
                    case Op.ADD:
                        result = Add();
                        break;
                    case Op.SUB:
                        result = Sub();
                        break;
                    case Op.MUL:
                        result = Mul();
                        break;
                    case Op.DIV:
                        result = Div();
                        break;
                    case Op.MOD:
                        result = Mod();
                        break;
                    case Op.FADD:
                        result = FAdd();
                        break;
                    case Op.FSUB:
                        result = FSub();
                        break;
                    case Op.FMUL:
                        result = FMul();
                        break;
                    case Op.FDIV:
                        result = FDiv();
                        break;
                    case Op.FABS:
                        result = FAbs();
                        break;
                    case Op.SWAP:
                        result = Swap();
                        break;
                    case Op.DUP:
                        result = Dup();
                        break;
                    case Op.DROP:
                        result = Drop();
                        break;
                    case Op.AND2:
                        result = And();
                        break;
                    case Op.OR2:
                        result = Or();
                        break;
                    case Op.XOR:
                        result = Xor();
                        break;
                    case Op.NEQ:
                        result = Neq();
                        break;
                    case Op.EQ:
                        result = Eq();
                        break;
                    case Op.LT:
                        result = Lt();
                        break;
                    case Op.LE:
                        result = Le();
                        break;
                    case Op.GT:
                        result = Gt();
                        break;
                    case Op.GE:
                        result = Ge();
                        break;
                    case Op.FLT:
                        result = Flt();
                        break;
                    case Op.FLE:
                        result = Fle();
                        break;
                    case Op.FEQ:
                        result = Feq();
                        break;
                    case Op.FGT:
                        result = Fgt();
                        break;
                    case Op.FGE:
                        result = Fge();
                        break;
                    case Op.FPOW:
                        result = FPow();
                        break;
                    case Op.SEL:
                        result = Sel();
                        break;
                    case Op.EXTRACT:
                        result = Extract();
                        break;
                    case Op.PUTBIT:
                        result = PutBit();
                        break;
                    case Op.CODE32:
                        result = Code32();
                        break;
                    case Op.DECODE32:
                        result = Decode32();
                        break;
                    case Op.ULONG_TO_FLOAT:
                        result = UIntToFloat();
                        break;
                    case Op.FLOAT_TO_ULONG:
                        result = FloatToUInt();
                        break;
                    case Op.RLOAD:
                        result = RLoad();
                        break;
                    case Op.RSAVE:
                        result = RSave();
                        break;
                    case Op.TO_BIT:
                        result = ToBit();
                        break;
                    case Op.RSGET:
                        result = RsGet();
                        break;
                    case Op.RSPUT:
                        result = RsPut();
                        break;
                    case Op.JUMPNOT:
                        result = JumpNot();
                        break;
                    case Op.GOTO:
                        result = Goto();
                        break;
                    case Op.NOT:
                        result = Not();
                        break;
                    case Op.STACKSTACK:
                        result = StackStack();
                        break;
                    case Op.MEMTOMEM:
                        result = MemoryToMemory();
                        break;
                    default:
                        // Logs the unknown opcode with the counter in hexadecimal before failing.
                        _logger.WriteLine($"Unkown code{instr.Code} at pos:{_programCounter:X}");
                        return SimualtionResult.InvalidPCode;
                }
                if (result != SimualtionResult.OK)
                    return result;
            }
            else
                _programCounter += 2;
            return SimualtionResult.OK;
        }

        /// <summary>
        /// Reinterprets the float's IEEE bits as a uint; no numeric conversion happens.
        /// </summary>
        public uint RealToUInt(float value)
        {
            return BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
        }

        public float UIntToReal(uint value)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
        }

        /// <summary>
        /// Runs one network from ProgramArray on the caller's stack. The stack is passed by ref
        /// because StackStack may replace the instance, and the final one is handed back.
        /// </summary>
        public SimualtionResult RunSingleNetwork(int networkNumber, int maxSteps, ref Stack<uint> callingStack)
        {
            if (networkNumber < 0 || _target.ProgramArray.Length <= networkNumber)
                return SimualtionResult.NetworkIndexWrong;
            _stack = callingStack;
            _isSimulatingSingleNetwork = true;
            MaxSP = 0;
            CallingFunctionStack.Clear();
            CallingFunctionStack.Push(networkNumber);
            _programCounter = _target.ProgramArray[networkNumber];
            SimualtionResult result;
            while ((result = StepPCode()) == SimualtionResult.OK)
            {
                // Post-decrement: with maxSteps 2, the third consecutive OK step returns
                // InfiniteLoop, and callingStack is not written back on that path.
                if (maxSteps-- == 0)
                    return SimualtionResult.InfiniteLoop;
            }
            callingStack = _stack;
            return result;
        }

        /// <summary>
        /// Continues from the current counter, StartPrg after construction, under the same step
        /// limit as RunSingleNetwork.
        /// </summary>
        public SimualtionResult Run(int maxSteps)
        {
            SimualtionResult result;
            while ((result = StepPCode()) == SimualtionResult.OK)
            {
                if (maxSteps-- == 0)
                    return SimualtionResult.InfiniteLoop;
            }
            // Globals are printed only on a normal program end, in declaration order as
            // name=value.
            if (result == SimualtionResult.EndPrg)
            {
                for (int i = 0; i < _globalVariablesNames.Count; i++)
                {
                    switch (_globalVariablesNames[i].Type)
                    {
                        case StType.Integer:
                            // Integer bits are read as signed Int32, so 0xFFFFFFFF prints as -1.
                            _logger.WriteLine($"{_globalVariablesNames[i].Name}={BitConverter.ToInt32(BitConverter.GetBytes(_globalVariablesValues[i][0]), 0)}");
                            break;
                        case StType.Boolean:
                            _logger.WriteLine($"{_globalVariablesNames[i].Name}={Convert.ToBoolean(_globalVariablesValues[i][0])}");
                            break;
                        case StType.Real:
                            // Magnitudes below one million print with five decimals, larger ones
                            // in exponent form, formatted with the current culture.
                            if (Math.Abs(BitConverter.ToSingle(BitConverter.GetBytes(_globalVariablesValues[i][0]), 0)) < 1000000)
                                _logger.WriteLine($"{_globalVariablesNames[i].Name}={BitConverter.ToSingle(BitConverter.GetBytes(_globalVariablesValues[i][0]), 0):0.00000}");
                            else
                                _logger.WriteLine($"{_globalVariablesNames[i].Name}={BitConverter.ToSingle(BitConverter.GetBytes(_globalVariablesValues[i][0]), 0):0.00000e+00}");
                            break;
                        case StType.ArrayOfReal:
                             _logger.Write(_globalVariablesNames[i].Name + "=");
                             foreach (var value in _globalVariablesValues[i])
                             {
                                 var real = BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
                                 _logger.Write(real.ToString(Math.Abs(real) < 1000000 ? "0.00000" : "0.00000e+00") + ";");
                             }

                             _logger.WriteLine("");
                            break;
                        case StType.ArrayOfInteger:
                            _logger.Write(_globalVariablesNames[i].Name + "=");
                            foreach (var value in _globalVariablesValues[i])
                                _logger.Write($"{(int)value};");
                            _logger.WriteLine("");
                            break;
                        case StType.ArrayOfBoolean:
                            _logger.Write(_globalVariablesNames[i].Name + "=");
                            // Boolean array elements print as their raw numbers, not True or
                            // False.
                            foreach (var value in _globalVariablesValues[i])
                                _logger.Write($"{value};");
                            _logger.WriteLine("");
                            break;
                        default:
                            _logger.WriteLine(_globalVariablesNames[i].Name + " type is unsupported");
                            break;
                    }
                }
            }
            return result;
        }

    }
}
