/*
 * Variable tree column flags; powers of two combine, e.g. Name | Comment is 65.
 */
using System;

namespace GuiElements.VarTree
{
    [Flags]
    public enum VarHeaderEnum
    {
        Name = 1,
        Expression = 2,
        CalculatedValue = 4,
        RecalculatedValue = 8,
        Deviation = 16,
        ParameterDescription = 32,
        Comment = 64
    }
}
