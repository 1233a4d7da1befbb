namespace Jalmenex.STLanguageFrontend.CompilerAdapter
{
    using System;
    using System.Collections.Generic;

    using Jalmenex.STLanguageFrontend.Properties;
    using Jalmenex.STLang;

    using Simulator = Jalmenex.STLang.Simulator;

    internal class SimulatorAdapter
    {
        private const int MaxSimulationStepsPerNetwork = 1000000;

        /// <summary>
        /// Static, so every adapter's simulator is handed the same input-value dictionary instance.
        /// </summary>
        private static readonly Dictionary<string, string> _inputValues = new Dictionary<string, string>();

        private readonly Simulator _simulator;

        private readonly Target _target;

        private readonly SymbolTable _table;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="target">Compiled target</param>
        /// <param name="table">Symbol table of the compiled target</param>
        public SimulatorAdapter(Target target, SymbolTable table)
        {
            _simulator = new Simulator(target, table, _inputValues, null);
            _target = target;
            _table = table;
        }

        /// <summary>
        /// Runs simulation on network
        /// </summary>
        /// <param name="networkNumber">Number of function</param>
        /// <param name="stack">Stack with input values for simulation</param>
        /// <returns>Output value of the function</returns>
        /// <seealso cref="Simulator"/>
        public byte[] SimulateFunction(int networkNumber, byte[] stack, Dictionary<int, string> networkToUnitName)
        {
            //We don't start at the top of the stack, i use top just to offset values to left
            var splitedStack = new Stack<uint>();
            // Accepts only whole 4-byte words, and at least two of them.
            if (stack.Length % 4 != 0 || stack.Length < 8)
            {
                throw new ArgumentException("Stack must be divisable by 4");
            }
            // Word 0 goes to the bottom and words 1..n-1 are pushed in reverse, so after the
            // marker they pop in original order. For a 12-byte stack the pushes are w0, w2, w1,
            // marker.
            splitedStack.Push(BitConverter.ToUInt32(stack, 0));
            for (var i = stack.Length - 4; i >= 4; i -= 4)
            {
                splitedStack.Push(BitConverter.ToUInt32(stack, i));
            }
            splitedStack.Push(0xFEFEDEAD); //We check at the end that only value left there is return
            var result = _simulator.RunSingleNetwork(networkNumber, MaxSimulationStepsPerNetwork, ref splitedStack);
            if (result == SimualtionResult.InfiniteLoop)
            {
                // Names the failing unit from the network number on top of CallingFunctionStack; a
                // number missing from the map makes the indexer throw KeyNotFoundException.
                var name = networkToUnitName[this._simulator.CallingFunctionStack.Pop()];
                throw new InvalidOperationException(Properties.Resources.SimulationError_InfiniteLoop.Format(name));
            }
            if (result == SimualtionResult.ArrayIndexWrong)
            {
                var name = networkToUnitName[_simulator.CallingFunctionStack.Pop()];
                throw new InvalidOperationException(Properties.Resources.SimulationError_ArrayIndexOutOfRange.Format(name));
            }
            // Any result other than EndPrg, or anything but exactly one word left, is reported as
            // an unknown error.
            if (!IsValidReturn(result) || splitedStack.Count != 1)
            {
                var name = networkToUnitName[_simulator.CallingFunctionStack.Pop()];
                throw new InvalidOperationException(Properties.Resources.SimulationError_UnknownError.Format(name));
            }
            // Four bytes in the platform's byte order, as BitConverter produces them.
            return BitConverter.GetBytes(splitedStack.Pop());
        }

        public bool IsUpToDate(Target target, SymbolTable table)
        {
            // Reference identity: an equal but newly built target or table counts as out of date.
            return ReferenceEquals(_target, target) && ReferenceEquals(_table, table);
        }

        private static bool IsValidReturn(SimualtionResult result)
        {
            return result == SimualtionResult.EndPrg;
        }
    }
}
