using System;

/// <summary>
/// Decides whether two types match and returns a cost score used to rank overloads. Nesting adds to
/// the cost, so deeper matching generic types score higher.
/// </summary>
internal static class TypeMatcher
{
    public static bool TryMatchType(Type operand1, Type operand2, out int cost)
    {
        // The cost stays 0 on every path that returns false.
        cost = 0;

        // Compare identical types.
        if (operand1 == operand2)
        {
            // Identical types, including two nulls, match with a cost of 1.
            cost = 1;
            return true;
        }

        // Since equality was checked first, reaching this point with a null means exactly one side
        // is null.
        if (operand1 == null || operand2 == null)
        {
            return false;
        }

        // If one type is by ref. So too both type should be by ref.
        if (operand1.IsByRef)
        {
            if (!operand2.IsByRef)
            {
                return false;
            }

            // By-ref, pointer and array types unwrap to their element types and take the element's
            // cost unchanged. For example, ref Foo against ref Foo gives the cost of Foo against
            // Foo.
            return TryMatchType(operand1.GetElementType(), operand2.GetElementType(), out cost);
        }
        else if (operand2.IsByRef)
        {
            return false;
        }

        // Compare pointer.
        if (operand1.IsPointer)
        {
            if (!operand2.IsPointer)
            {
                return false;
            }

            return TryMatchType(operand1.GetElementType(), operand2.GetElementType(), out cost);
        }
        else if (operand2.IsPointer)
        {

            return false;
        }

        // Compare whether both are an array.
        if (operand1.IsArray)
        {
            if (!operand2.IsArray)
            {
                return false;
            }

            // If the dimensions are distinguish.
            if (operand1.GetArrayRank() != operand2.GetArrayRank())
            {
                return false;
            }

            return TryMatchType(operand1.GetElementType(), operand2.GetElementType(), out cost);
        }
        else if (operand2.IsArray)
        {
            // Only 1 operand is  array.
            return false;
        }

        // Compare generict types.
        if ((operand1.IsGenericType != operand2.IsGenericType))
        {
            return false;
        }

        if (operand1.IsGenericType)
        {
            // Compare wether the both are generic type deinifinitions, ex. MultiType<T>
            var def1 = operand1.IsGenericTypeDefinition ? operand1 : operand1.GetGenericTypeDefinition();

            var def2 = operand2.IsGenericTypeDefinition
                ? operand2
                : operand2.GetGenericTypeDefinition();

            if (def1 != def2)
            {
                return false;
            }

            var arguments1 = operand1.GetGenericArguments();
            var arguments2 = operand2.GetGenericArguments();
            if (arguments1.Length != arguments2.Length)
            {
                return false;
            }

            // An argument that is a generic parameter, as in a definition such as MultiType<T>,
            // matches any type; other arguments must match.
            for (var index = 0; index < arguments1.Length; index++)
            {
                var tmpCost = 0;
                if (TryMatchType(arguments1[index], arguments2[index], out tmpCost))
                {
                    cost += tmpCost;
                }
                else if (!arguments1[index].IsGenericParameter && !arguments2[index].IsGenericParameter)
                {
                    cost = 0;
                    return false;
                }
            }
        }
        else if (operand1 != operand2)
        {
            // If the above condition has'nt false! and there is distinguish between 2 operands.
            return false;
        }

        // Only generic pairs reach this line, because unequal non-generic types return false and
        // equal ones return earlier. One is added on top of the argument costs.
        cost += 1;
        return true;
    }
}
