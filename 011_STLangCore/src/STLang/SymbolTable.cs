/*
 * Keeps the compiler's symbols as linked Obj nodes. Scopes form a stack through each scope's Next
 * link with TopScope on top, and each scope's declarations hang off its Locals list, also chained
 * through Next. OpenScope must run before any declaration, because CreateObjectInScopeObj appends
 * to TopScope.Locals; the first call builds the outermost scope and fills it with the target's
 * mapped inputs and outputs. Global declarations are passed to Target.AllocateVariable, which
 * supplies their address and number. Lookups walk from the current scope outward, and the
 * parameter helpers step through a procedure's Locals, separating ProcedureParameters entries from
 * all others.
 */
using System;
using System.Collections.Generic;
using Jalmenex.STLang.Logging;

namespace Jalmenex.STLang
{
    public class SymbolTable
    {
        private readonly Target _target;
        private readonly ILogger _logger;
        /// <summary>
        /// Top of the scope stack; it is null until the first OpenScope.
        /// </summary>
        public Obj TopScope { get; set; }

        /// <summary>
        /// OpenScope increments this and CloseScope decrements it, so the first opened scope is
        /// level 0; new objects copy it as their NestingLevel.
        /// </summary>
        public int CurrentScopeLevel { get; set; } = -1;

        /// <summary>
        /// Counter used only while listing symbols. ShowAllSymbols resets it to 0, and each listed
        /// object with a non-zero Address takes the next number.
        /// </summary>
        public int CurrentNumber { get; set; } = 8;

        /* Symbol(Object) tree initialization */
        public SymbolTable(Target target, ILogger logger = null)
        {
            this._target = target ?? throw new ArgumentNullException(nameof(target));
            // A null logger falls back to the shared no-op logger, so the listing methods can
            // always write.
            this._logger = logger ?? EmptyLogger.Instace;
        }

        /* allocate stack area size of type */
        public uint StackAllocationSize(Obj obj)
        {
            // Counts stack slots, not bytes. An array takes ArraySize slots, a typed scalar one
            // slot and an Undef object none. GetGlobalDefault and the stack-depth sum both rely on
            // these counts.
            if (obj.IsArray)
            {
                return obj.ArraySize;
            }
            else
            {
                if (obj.Type != StType.Undef)
                    return 1;
                else
                    return 0;
            }
        }

        /* get name of type */
        public string TypeName(StType type)
        {
            switch (type)
            {
                case StType.Undef: return ("undef");
                case StType.Integer: return ("integer");
                case StType.Boolean: return ("boolean");
                case StType.Real: return ("real");
                case StType.ArrayOfInteger: return ("integer array");
                case StType.ArrayOfBoolean: return ("boolean array");
                case StType.ArrayOfReal: return ("real array");
                // Unknown values read as "undef", the same as StType.Undef.
                default: return ("undef");
            }
        }

        /* open scope object*/
        public void OpenScope(string scopeName)
        {
            Obj scopeObj;
            var predefined = false;

            // For a nested scope, an object in an enclosing scope whose name equals the dotted
            // path (compared ignoring case) is reused as the scope node. Its Kind, Locals and Next
            // are then overwritten below.
            if (TopScope != null)
            {
                var potentialName = TopScope.Name + "." + scopeName;
                if ((scopeObj = FindTop(potentialName.ToUpper())) == null)
                {
                    scopeObj = new Obj();
                }
                scopeObj.Name = TopScope.Name + "." + scopeName;
            }
            else
            {
                // The outermost scope gets a leading dot and nested names extend it. For example,
                // "MAIN" gives ".MAIN", and opening "F" inside it gives ".MAIN.F".
                scopeObj = new Obj { Name = "." + scopeName };
                predefined = true;
            }
            scopeObj.Kind = StObjectKind.Scope;
            scopeObj.Locals = null;

            /* free addresses (nextAddress) were relative to the previous scope level */
            scopeObj.NextAddress = 0;
            // The new scope must be on TopScope before the mapped variables are created below,
            // because CreateObjectInScopeObj appends to TopScope.Locals.
            scopeObj.Next = TopScope;
            TopScope = scopeObj;
            CurrentScopeLevel++;
            if (predefined)
            {
                // The type is chosen by substring of the mapped property text, and later tests
                // win. A text containing both "FLOAT" and "BOOL" ends up Boolean, and one matching
                // none stays Undef.
                foreach (var input in _target.MapInputs)
                {
                    StType type = StType.Undef;
                    if (input.Value.IndexOf("UINT32") > -1)
                        type = StType.Integer;
                    if (input.Value.IndexOf("FLOAT") > -1)
                        type = StType.Real;
                    if (input.Value.IndexOf("BOOL") > -1)
                        type = StType.Boolean;
                    var inObj = CreateObjectInScopeObj(input.Key.ToUpper(),
                        StObjectKind.GlobalVariable, type, 0, null, null, 0, UInt32.MaxValue, Area.In);
                    // Marking the object as in/out keeps it out of the defaults built by
                    // GetGlobalDefault.
                    inObj.IsInOutArea = true;
                }

                foreach (var output in _target.MapOutputs)
                {
                    StType type = StType.Undef;
                    if (output.Value.IndexOf("UINT32") > -1)
                        type = StType.Integer;
                    if (output.Value.IndexOf("FLOAT") > -1)
                        type = StType.Real;
                    if (output.Value.IndexOf("BOOL") > -1)
                        type = StType.Boolean;
                    var outObj = CreateObjectInScopeObj(output.Key.ToUpper(),
                        StObjectKind.GlobalVariable, type, 0, null, null, 0, UInt32.MaxValue, Area.Out);
                    outObj.IsInOutArea = true;
                }
            }
        }

        /* close current scope  */
        public void CloseScope()
        {
            // The outermost scope is never popped, so TopScope stays usable after it is closed.
            // The level still drops and reaches -1 after the last close.
            if (TopScope.Next != null)
                TopScope = TopScope.Next;
            CurrentScopeLevel--;
        }

        public Obj CreateObjectInScopeObj(string name, StObjectKind kind, StType type, uint stackPosition, uint[] defaultValue, Parser parser, uint arraySize = 0, uint networkNumber = uint.MaxValue, Area area = Area.Temp)
        {
            // Names are stored upper-cased, so the duplicate check ignores case: "x" after "X" in
            // the same scope is rejected. Only the current scope is checked, so a name from an
            // outer scope may be declared again here.
            var objs = TopScope.Locals;
            Obj lastObj = null;
            while (objs != null)
            {
                if (objs.Name == name.ToUpper())
                {
                    // A predefined procedure may be declared again. The loop stops on it, and the
                    // existing object is reused as it is, without taking the new arguments.
                    if (objs.Kind == StObjectKind.Procedure && objs.IsPredefined)
                        break;
                    // With no parser the duplicate is rejected without a message; the caller gets
                    // null either way.
                    parser?.AddErrorMessage("name declared twice");
                    return null;
                }

                lastObj = objs;
                objs = objs.Next;
            }

            Obj obj;

            if (objs != null)
            {
                obj = objs;
            }
            else
            {
                // Convert.ToUInt16 throws OverflowException for a stack position above 65535.
                obj = new Obj
                {
                    Name = name.ToUpper(),
                    Kind = kind,
                    Type = type,
                    NestingLevel = CurrentScopeLevel,
                    StackPosition = Convert.ToUInt16(stackPosition),
                    DefaultValue = defaultValue,
                    IsInOutArea = false,
                    NetworkNumber = networkNumber
                };
            }

            // New objects go to the end of the list, which keeps declaration order for
            // GetFunctionParameter and GetGlobalDefault. For a reused object lastObj is its
            // predecessor, so this link is unchanged.
            if (lastObj == null)
            {
                TopScope.Locals = obj;
            }
            else
            {
                lastObj.Next = obj;
            }

            // Only globals get storage here, and the test uses the kind argument, not the stored
            // object's Kind. Target.AllocateVariable returns the address of the variable's
            // descriptor and fills VariableNumber; the size passed is 1 for Boolean and 4
            // otherwise.
            if (kind == StObjectKind.GlobalVariable)
            {
                if (type == StType.Boolean)
                    obj.Address = _target.AllocateVariable(1, defaultValue, kind == StObjectKind.GlobalVariable, ref obj.VariableNumber, arraySize, area);
                else
                    obj.Address = _target.AllocateVariable(4, defaultValue, kind == StObjectKind.GlobalVariable, ref obj.VariableNumber, arraySize, area);
            }

            return obj;
        }

        /* find object symbol by name in any scope from current to first*/
        public Obj Find(string name, Obj currentContext)
        {
            // Searches the current scope first and then the outer ones, returning the first
            // acceptable match. The name is upper-cased for each comparison.
            var scope = TopScope;
            while (scope != null)
            {
                var objs = scope.Locals;
                while (objs != null)
                {
                    if (objs.Name == name.ToUpper())
                    {
                        // Procedures, their parameters and local variables are only found from a
                        // context with the same NetworkNumber. A same-named one from another
                        // network is passed over and the search goes on, and with a null context
                        // none of them is found. Example: looking up "T" from network 3 skips a
                        // local T of network 2 and may still find a global T further out.
                        if (objs.Kind == StObjectKind.Procedure ||
                            objs.Kind == StObjectKind.ProcedureParameters ||
                            objs.Kind == StObjectKind.LocalVariable)
                        {
                            if (currentContext != null && currentContext.NetworkNumber == objs.NetworkNumber)
                            {
                                return objs;
                            }
                        }
                        else
                        {
                            return objs;
                        }
                    }

                    objs = objs.Next;
                }
                scope = scope.Next;
            }
            return null;
        }

        /*  check function B() A() calls BOTH function B() and A() call C(), therefore no recursion found */
        public bool CheckForRecursion()
        {
            // Only procedures in the current scope are checked, so call this while TopScope is the
            // scope that holds them.
            var scope = TopScope;
            var objs = scope.Locals;
            while (objs != null)
            {
                if (objs.Kind == StObjectKind.Procedure)
                {
                    if (HasInnerRecursionCheck(objs, objs.Name))
                        return true;
                }

                objs = objs.Next;
            }

            return false;
        }

        /// <summary>
        /// Follows CallingProcedureStackInfo entries depth-first through their CallingNetwork
        /// objects. It returns true as soon as an entry's network name equals name, ignoring case.
        /// The visited set stops repeat work and endless loops on cycles that miss name: if A and B
        /// both lead to C, C is expanded once and the second visit returns false.
        /// </summary>
        public bool HasInnerRecursionCheck(Obj current, string name, HashSet<Obj> visited = null)
        {
            if (current.CallingProcedureStackInfo == null) return false;
            visited = visited ?? new HashSet<Obj>();
            if (!visited.Add(current)) return false;
            foreach (var callingProcedure in current.CallingProcedureStackInfo)
            {
                if (callingProcedure.CallingNetwork.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (HasInnerRecursionCheck(callingProcedure.CallingNetwork, name, visited))
                    return true;
            }
            return false;
        }

        /* show  symbol tree of all objects (for debugging)*/
        public void ShowAllSymbols()
        {
            // Lists only TopScope and the objects below it through Locals; enclosing scopes,
            // linked through Next, are not printed.
            Obj scope = TopScope;
            CurrentNumber = 0;
            ShowInnerObjects(0, scope);
        }

        public void ShowInnerObjects(int indent, Obj currentObject)
        {
            for (int i = 0; i < indent; i++)
                _logger.Write(" ");
            if (currentObject.Kind == StObjectKind.Scope)
                _logger.WriteLine("<scope>");
            _logger.Write("   Name:" + currentObject.Name + " - ");

            // Objects with an address are numbered in listing order and shown with that address in
            // hex; the others show their stack position instead.
            if (currentObject.Address != 0)
            {
                _logger.Write(string.Format("Var #{0} Addr: {1:X} ",
                    CurrentNumber++, currentObject.Address));
            }
            else
            {
                _logger.Write(string.Format("StackPos: {0:X} ",
                    currentObject.StackPosition));
            }
            if (currentObject.DefaultValue != null)
            {
                // Default words are printed from the last element down to the first.
                _logger.Write(string.Format("Default(binary): {0:X} ", currentObject.DefaultValue[currentObject.DefaultValue.Length - 1]));
                if (currentObject.DefaultValue.Length > 1)
                {
                    for (int i = currentObject.DefaultValue.Length - 2; i > -1; i--)
                    {
                        _logger.Write(string.Format(" {0:X} ", currentObject.DefaultValue[i]));
                    }
                }
            }
            _logger.WriteLine("");
            var inner = currentObject.Locals;
            while (inner != null)
            {
                ShowInnerObjects(indent + 1, inner);
                inner = inner.Next;
            }
        }

        public Obj FindTop(string name)
        {
            // When the current scope has a positive NestingLevel, the search starts one scope out,
            // so its own locals are not seen; otherwise it starts at TopScope. Names compare
            // ignoring case, and TopScope must not be null.
            var scope = TopScope.NestingLevel > 0 ? TopScope.Next : TopScope;
            while (scope != null)
            {
                var objs = scope.Locals;
                while (objs != null)
                {
                    if (objs.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        return objs;
                    }

                    objs = objs.Next;
                }
                scope = scope.Next;
            }
            return null;
        }

        public Obj FindNetworkByNumber(int number)
        {
            // Returns the first procedure, from the current scope outward, whose NetworkNumber
            // equals number. Target.GetNetworksArea uses it to query each network's stack use.
            var scope = TopScope;
            while (scope != null)
            {
                var objs = scope.Locals;
                while (objs != null)
                {
                    if (objs.Kind == StObjectKind.Procedure && objs.NetworkNumber == number)
                    {
                        return objs;
                    }

                    objs = objs.Next;
                }
                scope = scope.Next;
            }
            return null;
        }

        public uint[] GetGlobalDefault()
        {
            // Walks the current scope's Locals and stops at the first entry that is not a
            // GlobalVariable, so only globals ahead of any other object count. In/out-mapped and
            // Undef globals are skipped. Each counted global adds StackAllocationSize slots to the
            // end of the result, and the result is null when none qualify.
            var obj = TopScope.Locals;
            uint[] defaults = null;
            while (obj != null)
            {
                if (obj.Kind == StObjectKind.GlobalVariable)
                {
                    if (obj.IsInOutArea)
                    {
                        obj = obj.Next;
                        continue;
                    }

                    if (obj.Type == StType.Undef)
                    {
                        obj = obj.Next;
                        continue;
                    }

                    // Array.Resize fills new slots with zero, so a global without a default
                    // contributes zeros.
                    if (defaults == null)
                    {
                        defaults = new uint[StackAllocationSize(obj)];
                    }
                    else
                    {
                        Array.Resize(ref defaults, Convert.ToInt32(defaults.Length + StackAllocationSize(obj)));
                    }

                    if (obj.DefaultValue != null)
                    {
                        // Example: a scalar with default {5} followed by an array with bounds
                        // 1..3, ArraySize 3 and default {7, 8} gives [5], then [5, 7, 8, 0].
                        // Missing array defaults become 0, and any beyond the bounds are ignored.
                        if (obj.IsArray)
                        {
                            for (int i = 0; i < (1 + obj.ArrayUpperBound - obj.ArrayLowerBound); i++)
                            {
                                if (obj.DefaultValue.Length > i)
                                {
                                    defaults[defaults.Length - (1 + obj.ArrayUpperBound - obj.ArrayLowerBound) + i] = obj.DefaultValue[i];
                                }
                                else
                                {
                                    defaults[defaults.Length - (1 + obj.ArrayUpperBound - obj.ArrayLowerBound) + i] = 0;
                                }
                            }
                        }
                        else
                        {
                            // A scalar takes only its first default word.
                            defaults[defaults.Length - 1] = obj.DefaultValue[0];
                        }
                    }

                    obj = obj.Next;
                }
                else
                {
                    return defaults;
                }
            }
            return defaults;
        }
        /// <summary>
        /// Counts through obj's Locals in order: Internal skips ProcedureParameters entries, Input
        /// skips every other entry, and any other type counts all of them. It returns the entry at
        /// position number among those counted, or null if there are fewer. Example: with Locals
        /// [param A, param B, local C], Input 1 gives B and Internal 0 gives C.
        /// </summary>
        public Obj GetFunctionParameter(Obj obj, uint number, FunctionParameterType type)
        {
            var object_locals = obj.Locals;
            if (object_locals == null)
                return null;
            int i = 0;
            while (object_locals != null)
            {
                if (object_locals.Kind == StObjectKind.ProcedureParameters && type == FunctionParameterType.Internal)
                {
                    object_locals = object_locals.Next;
                    continue;
                }
                if (object_locals.Kind != StObjectKind.ProcedureParameters && type == FunctionParameterType.Input)
                {
                    object_locals = object_locals.Next;
                    continue;
                }

                if (number == i)
                {
                    return object_locals;
                }

                object_locals = object_locals.Next;
                i++;
            }
            return null;
        }
        /// <summary>
        /// Filters and counts the same way as GetFunctionParameter, with Internal as the default
        /// type. For an array it returns DefaultValue[arrayIndex], or 0 when that index is past the
        /// defaults or there are none. A scalar ignores arrayIndex and returns its first default
        /// word or 0, and a missing entry also gives 0.
        /// </summary>
        public uint GetFunctionParameterDefaultValue(Obj obj, uint number, uint arrayIndex, FunctionParameterType type = FunctionParameterType.Internal)
        {
            var object_locals = obj.Locals;
            if (object_locals == null)
                return 0;
            uint i = 0;
            while (object_locals != null)
            {
                if (object_locals.Kind == StObjectKind.ProcedureParameters && type == FunctionParameterType.Internal)
                {
                    object_locals = object_locals.Next;
                    continue;
                }
                if (object_locals.Kind != StObjectKind.ProcedureParameters && type == FunctionParameterType.Input)
                {
                    object_locals = object_locals.Next;
                    continue;
                }
                if (number == i)
                {
                    if (object_locals.IsArray)
                    {
                        if (object_locals.DefaultValue != null)
                        {
                            if (object_locals.DefaultValue.Length > arrayIndex)
                            {
                                return object_locals.DefaultValue[arrayIndex];
                            }
                            else
                            {
                                return 0;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        if (object_locals.DefaultValue == null)
                            return 0;
                        else
                            return object_locals.DefaultValue[0];
                    }
                }
                object_locals = object_locals.Next;
                i++;
            }
            return 0;
        }

        /// <summary>
        /// Input counts ProcedureParameters entries, Internal counts all others, and All counts
        /// both. Example: two parameters and one local give 2, 1 and 3.
        /// </summary>
        public uint GetFunctionParametersCount(Obj obj, FunctionParameterType type)
        {
            var object_locals = obj.Locals;
            if (object_locals == null)
                return 0;
            uint count = 0;
            while (object_locals != null)
            {
                if (object_locals.Kind == StObjectKind.ProcedureParameters)
                {
                    if (type == FunctionParameterType.All || type == FunctionParameterType.Input)
                    {
                        count++;
                    }
                }
                if (object_locals.Kind != StObjectKind.ProcedureParameters)
                {
                    if (type == FunctionParameterType.All || type == FunctionParameterType.Internal)
                    {
                        count++;
                    }
                }

                object_locals = object_locals.Next;
            }
            return count;
        }

        /// <summary>
        /// Uses the same split as the count, but each entry adds its StackAllocationSize. Example:
        /// a scalar parameter and a local array with ArraySize 4 give All = 5, Input = 1 and
        /// Internal = 4.
        /// </summary>
        public uint GetFunctionParametersStackDepth(Obj obj, FunctionParameterType type)
        {
            var object_locals = obj.Locals;
            if (object_locals == null)
                return 0;
            uint count = 0;
            while (object_locals != null)
            {
                if (object_locals.Kind == StObjectKind.ProcedureParameters)
                {
                    if (type == FunctionParameterType.All || type == FunctionParameterType.Input)
                    {
                        count += StackAllocationSize(object_locals);
                    }

                }
                if (object_locals.Kind != StObjectKind.ProcedureParameters)
                {
                    if (type == FunctionParameterType.All || type == FunctionParameterType.Internal)
                    {
                        count += StackAllocationSize(object_locals);
                    }
                }

                object_locals = object_locals.Next;
            }
            return count;
        }
    }
}
