/*
 * Port roles for flow boxes, marked with the Flags attribute and numbered from None at zero up to
 * ReferenceTypes at 0x7.
 */
using System;

namespace prirotra.Interface
{
    [Flags]
    public enum FlowPortType
    {
        None = 0x0,
        Input = 0x1,
        Output = 0x2,
        InheritanceChild = 0x3,
        InheritanceParent = 0x4,
        Variable = 0x5,
        Parameter = 0x6,
        ReferenceTypes = 0x7,
    }
}
