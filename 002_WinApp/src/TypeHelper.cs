/*
 * Reflection helpers that take apart and rebuild the array, by-ref and pointer adornments of a
 * type, and map types to integer codes. GetTypeModifiers (from a Type) and ParseTypeModifiers
 * (from a name string) push one PageCoordinate per adornment: Row 0 for pointer, 1 for by-ref, 2
 * for array with Column holding the rank. ApplyTypeModifiers pops that stack back onto a root
 * type, so a stack from either parser rebuilds the original shape. GetTypeCode checks an
 * exact-type table first and then falls back by kind.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal static class TypeHelper
{
    public static readonly Type ObjectType = typeof(object);
    public static readonly Type ValueBaseType = typeof(System.ValueType);
    public static readonly Type EnumType = typeof(System.Enum);
    public static readonly Type NullableType = typeof(Nullable<>);
    public static readonly Type VoidType = typeof(void);

    public static readonly Assembly OwnAssembly = typeof(TypeHelper).Assembly;

    /// <summary>
    /// True only for a closed type such as int?; the open typeof(Nullable&lt;&gt;) is excluded by
    /// the IsGenericTypeDefinition check.
    /// </summary>
    public static bool IsNullableType(Type type) {

        return (type.IsGenericType && !type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == TypeHelper.NullableType);
    }

    // Returns the type ultimately being referred to if the given type is an array, byref or
    // pointer type. Examples: "int[,] -> "int", "String&" -> "String", "char*" -> "char"
    public static Type GetRootElementType(Type type) {
        while (type.HasElementType) {
            type = type.GetElementType();
        }

        return type;
    }

    // Returns the element type if the given type is a byref or pointer type; array types and
    // all other types are returned unchanged. Examples: "String&" -> "String", "char*" -> "char", "int[]" -> "int[]"
    public static Type UnwrapElementType(Type type) {
        // Only one level is removed: a by-ref to a pointer, such as char*&, yields char*.
        if (type.HasElementType && !type.IsArray) {
            type = type.GetElementType();
        }

        return type;
    }

    // Parses out the element-type adornments from a type.
    public static Stack<PageCoordinate> GetTypeModifiers(Type type) {
        // Walks from the outermost adornment inward, so the innermost ends on top. For int[]&, the
        // by-ref (Row 1) is pushed first, then the array (Row 2, Column 1); the root int itself is
        // not returned.
        Stack<PageCoordinate> typeStack = new Stack<PageCoordinate>();

        while (true) {
            PageCoordinate modifier;
            if (type.IsArray) {
                modifier = default(PageCoordinate);
                modifier.Row = 2;
                // Column carries the rank, so int[,] gives 2.
                modifier.Column = type.GetArrayRank();
                typeStack.Push(modifier);
                type = type.GetElementType();
                continue;
            }

            if (type.IsByRef) {
                modifier = default(PageCoordinate);
                modifier.Row = 1;
                typeStack.Push(modifier);
                type = type.GetElementType();
                continue;
            }

            if (type.IsPointer) {
                modifier = default(PageCoordinate);
                modifier.Row = 0;
                typeStack.Push(modifier);
                type = type.GetElementType();
                continue;
            }

            break;
        }

        return typeStack;
    }

    // Parses out the element-type adornments from a fullName.
    public static Stack<PageCoordinate> ParseTypeModifiers(string fullName) {
        // Uses the same encoding as GetTypeModifiers, read off the end of the name, and stops at
        // the first ending that matches none of the four checks. The first two checks remove one
        // character, the third removes two and records rank 1.
        Stack<PageCoordinate> typeStack = new Stack<PageCoordinate>();

        while (true) {
            PageCoordinate modifier;
            if (fullName.EndsWith(StringTable.ctw(-2106700787), StringComparison.Ordinal)) {
                modifier = default(PageCoordinate);
                modifier.Row = 1;
                typeStack.Push(modifier);
                fullName = fullName.Substring(0, fullName.Length - 1);
                continue;
            }

            if (fullName.EndsWith(StringTable.ctw(-2106700795), StringComparison.Ordinal)) {
                modifier = default(PageCoordinate);
                modifier.Row = 0;
                typeStack.Push(modifier);
                fullName = fullName.Substring(0, fullName.Length - 1);
                continue;
            }

            if (fullName.EndsWith(StringTable.ctw(-2106700739), StringComparison.Ordinal)) {
                modifier = default(PageCoordinate);
                modifier.Row = 2;
                modifier.Column = 1;
                typeStack.Push(modifier);
                fullName = fullName.Substring(0, fullName.Length - 2);
                continue;
            }

            if (fullName.EndsWith(StringTable.ctw(-2106700748), StringComparison.Ordinal)) {
                // If this is an array of classes, we expect the form "foo.bar[,,]", so we
                // look for the "[" and we count the number of commas in between the
                // braces to get the rank..
                int rank = 1;
                int ich = -1;
                // Scanning starts one before the final character. For "foo.bar[,,]" it passes two
                // commas (rank 3), stops at '[', and strips the name to "foo.bar"; any other
                // character, or reaching the start with no '[', throws.
                for (int i = fullName.Length - 2; i >= 0; i--) {
                    char ch = fullName[i];
                    if (ch == ',') {
                        rank++;
                    } else if (ch == '[') {
                        ich = i;
                        break;
                    } else {
                        throw new InvalidOperationException("Argument_InvalidArrayName");
                    }
                }
                if (ich < 0) {
                    throw new InvalidOperationException("Argument_InvalidArrayName");
                }
                fullName = fullName.Substring(0, ich); // Strip off the suffixes
                modifier = default(PageCoordinate);
                modifier.Row = 2;
                modifier.Column = rank;
                typeStack.Push(modifier);
                continue;
            }

            break;
        }

        return typeStack;
    }

    // Performs the opposite of "ParseTypeModifiers"
    public static Type ApplyTypeModifiers(Type type, Stack<PageCoordinate> adornments) {
        // Popping reverses the push order, so the innermost adornment is applied to the root
        // first: for int[]& the array comes off before the by-ref, giving int[] and then int[]&.
        // Rows other than 0, 1 and 2 are skipped.
        while (adornments.Count > 0) {
            PageCoordinate typeInfo = adornments.Pop();

            switch (typeInfo.Row) {
                case 2: {
                        int rank = typeInfo.Column;
                        // Rank 1 uses MakeArrayType() to get an ordinary vector such as int[];
                        // MakeArrayType(1) would give a distinct multidimensional rank-1 array
                        // type.
                        if (rank == 1) {
                            type = type.MakeArrayType();
                        } else {
                            type = type.MakeArrayType(rank);
                        }
                    }
                    break;

                case 1: {
                        type = type.MakeByRefType();
                    }
                    break;

                case 0: {
                        type = type.MakePointerType();
                    }
                    break;
            }
        }

        return type;
    }

    /// <summary>
    /// The exact-type table is consulted first, so int keeps its own code even though it is also a
    /// value type. After that, arrays, enums, Nullable&lt;T&gt;, other value types and all
    /// remaining reference types each get one fixed code.
    /// </summary>
    public static int GetTypeCode(Type type) {
        Dictionary<Type, int> primitiveTypeMap = TypeCodeTable.Codes;

        int typeCode;
        if (primitiveTypeMap.TryGetValue(type, out typeCode)) {
            return typeCode;
        }

        if (type.IsArray) {
            return 9;
        }

        if (type.IsValueType) {
            // Enum values are matched through their System.Enum base; System.Enum itself is a
            // reference type and falls to the last return.
            if (type.IsSubclassOf(TypeHelper.EnumType)) {
                return 19;
            }
            if (IsNullableType(type)) {
                return 5;
            }
            return 25;
        }

        return 4;
    }

    /// <summary>
    /// Lookup is by exact Type, so derived classes and enums are not matched here and fall through
    /// to the kind checks in GetTypeCode.
    /// </summary>
    private static class TypeCodeTable
    {
        public static readonly Dictionary<Type, int> Codes = new Dictionary<Type, int>() {
        { typeof(object), 7 },
        { typeof(byte), 12 },
        { typeof(sbyte), 17 },
        { typeof(short), 26 },
        { typeof(int), 1 },
        { typeof(long), 13 },
        { typeof(ushort), 16 },
        { typeof(uint), 3 },
        { typeof(ulong), 14 },
        { typeof(IntPtr), 0 },
        { typeof(UIntPtr), 20 },
        { typeof(float), 22 },
        { typeof(double), 8 },
        { typeof(bool), 15 },
        { typeof(char), 6 },
        { typeof(string), 10 },
    };
    }
}
