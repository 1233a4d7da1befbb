/*
 * Turns a list of front-end function declarations into a pre-filled symbol table for the STLang
 * compiler. A small entry network is emitted first, and then one procedure object per function is
 * linked into the top scope. Each function gets its own network number, which is its array index
 * plus one. Under each function hang its arguments and then its locals, as a linked list of Obj
 * nodes. Every node carries a stack position from CalculateStackPositions and a type converted to
 * the compiler's StType.
 */
using Jalmenex.STLang;
using Jalmenex.STLanguageFrontend.SyntaxTree;
using Jalmenex.STLanguageFrontend.SyntaxTree.Expressions;
using Jalmenex.STLanguageFrontend.SyntaxTree.Statements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using StType = Jalmenex.STLanguageFrontend.SyntaxTree.Statements.StType;
using ArrayType = Jalmenex.STLanguageFrontend.SyntaxTree.Statements.ArrayType;

namespace Jalmenex.STLanguageFrontend.CompilerAdapter {

    static class PredeclareFunctionsAdapter {
        public static SymbolTable DeclareFunctionsInSymbolTable(IEnumerable<IFunction> declaredFunctions, Target target, Jalmenex.STLang.CodeGenerator generator, Jalmenex.STLang.Parser parser, Jalmenex.STLang.Logging.ILogger logger) {
            // Materialised once so the recursive builders can index it and read its Length.
            var functions = declaredFunctions.ToArray();
            var symbolTable = new SymbolTable(target, logger);

            // Artifac necessary to create a valid network when called
            symbolTable.OpenScope("MainProc");

            // One network for the entry stub plus one per function, which matches NetworkNumber =
            // index + 1 in CreateFunctionObject.
            generator.InitializeNetworks(functions.Length + 1);

            // The entry network only contains EXIT 1 followed by END, and the value Emit returns
            // for EXIT is what AddNetwork registers as the entry.
            var initNetwork = generator.Emit(Op.EXIT, 1);
            generator.Emit(Op.END);
            generator.AddNetwork(initNetwork, isEntry: true);

            parser.global_vars_decl = false;



            symbolTable.TopScope.Locals = CreateFunctionObject(functions, 0);
            return symbolTable;
        }

        /// <summary>
        /// Builds the function chain recursively: each Obj's Next is the object for the following
        /// index, and null past the last one ends the list.
        /// </summary>
        private static Obj CreateFunctionObject(IFunction[] functions, uint currentIndex) {
            if (currentIndex >= functions.Length) { return null; }
            var func = functions[currentIndex];
            var argLookup = CalculateStackPositions(func);

            return new Obj() {
                Name = func.Name.ToUpper(),
                NetworkNumber = currentIndex + 1,
                StackPosition = argLookup[func.Name],
                Type = ConvertType(func.Type),
                Kind = StObjectKind.Procedure,
                NestingLevel = 0,
                IsPredefined = true,
                Locals = CreateArgumentObject(func.Arguments, func.Locals, 0, argLookup, currentIndex + 1),
                Next = CreateFunctionObject(functions, currentIndex + 1)
                };
        }

        /// <summary>
        /// Assigns offsets counting backwards from the last local, which gets 0; each earlier
        /// variable sits just above the one after it. Example: int a, an array b over 0..2 (size 3)
        /// and a local int c give c=0, b=1, a=4 and the function name 5. With no variables, the
        /// function name gets 0. All keys are the original-case names.
        /// </summary>
        private static Dictionary<string, uint> CalculateStackPositions(IFunction func) {
            var positions = new Dictionary<string, uint>();
            var args = func.Arguments.Concat(func.Locals).ToArray();
            if (args.Length == 0) { positions[func.Name] = 0; return positions; }
            positions[args[args.Length-1].Name] = 0;
            uint sum = 0;

            for(int i = args.Length - 2; i >= 0; i--) {

                var nextStackPos = ArgumentToStackSize(args[i + 1]) + sum ;
                positions[args[i].Name] = nextStackPos;
                sum = nextStackPos;
            }

            positions[func.Name] = ArgumentToStackSize(args[0]) + sum;

            return positions;
        }

        private static uint ArgumentToStackSize(IVariable variable) {
            if (variable.Type is ArrayType arrayType) {
                // The +1 is applied after summing the widths of the ranges, so a single range 0..2
                // gives 3 slots.
                return (uint)(arrayType.Ranges.Sum(r => r.End - r.Start)+1);
            }
            return 1;
        }

        private static Obj CreateArgumentObject(IList<IVariable> arguments, IList<IInternalVariable> locals, int currentIndex, Dictionary<string, uint> stackPositions, uint networkNumber) {
            if (currentIndex >= arguments.Count) { return currentIndex == 0 ? CreateLocalObject(locals, 0, stackPositions, networkNumber) : null; }
            var arg = arguments[currentIndex];

            var result = new Obj() {
                Name = arg.Name.ToUpper(),
                NetworkNumber = networkNumber,
                StackPosition = stackPositions[arg.Name],
                Type = ConvertType(arg.Type),
                Kind = StObjectKind.ProcedureParameters,
                NestingLevel = 1
            };

            if(arg.Type is ArrayType arrayType) {
                // Only the first range's bounds are recorded, and they are cast to uint.
                result.ArrayLowerBound = (uint)arrayType.Ranges.First().Start;
                result.ArrayUpperBound = (uint)arrayType.Ranges.First().End;
            }
            result.Next = CreateArgumentObject(arguments, locals, currentIndex + 1, stackPositions, networkNumber);

            // If all arguments have been created hook up first local variable
            if(result.Next is null) {
                result.Next = CreateLocalObject(locals, 0, stackPositions, networkNumber);
            }

            return result;
        }

        private static Obj CreateLocalObject(IList<IInternalVariable> locals, int currentIndex, Dictionary<string, uint> stackPositions, uint networkNumber) {
            if (currentIndex >= locals.Count) { return null; }
            var local = locals[currentIndex];

            var result = new Obj() {
                Name = local.Name.ToUpper(),
                NetworkNumber = networkNumber,
                StackPosition = stackPositions[local.Name],
                Type = ConvertType(local.Type),
                Kind = StObjectKind.LocalVariable,
                NestingLevel = 1,
                DefaultValue = ConvertDefaultValue(local.DefaultValue, local.Type)
            };

            if (local.Type is ArrayType arrayType) {
                result.ArrayLowerBound = (uint)arrayType.Ranges.First().Start;
                result.ArrayUpperBound = (uint)arrayType.Ranges.First().End;
            }
            result.Next = CreateLocalObject(locals, currentIndex + 1, stackPositions, networkNumber);

            return result;
        }

        /// <summary>
        /// Encodes a literal default as 32-bit words. Null gives null. Reals are stored as the raw
        /// IEEE bits of a float, so 1.0 becomes 0x3F800000; an integer literal for a REAL is
        /// converted to float first. Booleans become 1 or 0. Any other type and literal pairing
        /// throws NotSupportedException.
        /// </summary>
        private static uint[] ConvertDefaultValue(object defaultValue, StType type) {
            uint ConvertFloatValue(float value) => BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            uint ConvertBoolValue(bool value) => value ? 1u : 0u;

            if(defaultValue is null) { return null; }

            if (type == StType.Int && defaultValue is IntegerExpression intExpr) {
                return new uint[] { intExpr.Value };
            }
            if (type == StType.Real && defaultValue is FloatExpression floatExpr) {
                return new uint[] { ConvertFloatValue(floatExpr.Value) };
            }
            if (type == StType.Real && defaultValue is IntegerExpression realIntExpr) {
                return new uint[] { ConvertFloatValue(realIntExpr.Value) };
            }
            if (type == StType.Bool && defaultValue is BooleanExpression boolExpr) {
                return new uint[] { ConvertBoolValue(boolExpr.Value) };
            }
            if (type is ArrayType arrayType) {
                if (arrayType.ElementType == StType.Int && defaultValue is IList<IExpression> intExprList) {
                    // Cast throws if any element is not an IntegerExpression; the REAL branch
                    // below accepts both integer and float elements.
                    return intExprList.Cast<IntegerExpression>().Select(d => d.Value).ToArray();
                }
                if (arrayType.ElementType == StType.Real && defaultValue is IList<IExpression> floatExprList) {
                    return floatExprList.Select(d => d is IntegerExpression i ? i.Value : ((FloatExpression)d).Value).Select(ConvertFloatValue).ToArray();
                }
                if (arrayType.ElementType == StType.Bool && defaultValue is IList<IExpression> boolExprList) {
                    return boolExprList.Cast<BooleanExpression>().Select(d => d.Value).Select(ConvertBoolValue).ToArray();
                }
            }
            throw new NotSupportedException(type.ToString());
        }

        /// <summary>
        /// Unlike ConvertDefaultValue, an unrecognised type does not throw here but maps to Undef.
        /// </summary>
        private static Jalmenex.STLang.StType ConvertType(StType type) {
            if (type == StType.Int) { return Jalmenex.STLang.StType.Integer; }
            if (type == StType.Real) { return Jalmenex.STLang.StType.Real; }
            if (type == StType.Bool) { return Jalmenex.STLang.StType.Boolean; }
            if (type is ArrayType arrayType) {
                if (arrayType.ElementType == StType.Int) { return Jalmenex.STLang.StType.ArrayOfInteger; }
                if (arrayType.ElementType == StType.Real) { return Jalmenex.STLang.StType.ArrayOfReal; }
                if (arrayType.ElementType == StType.Bool) { return Jalmenex.STLang.StType.ArrayOfBoolean; }
            }
            return Jalmenex.STLang.StType.Undef;
        }
    }
}
