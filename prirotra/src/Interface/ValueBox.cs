/*
 * Lets the user pick one value from a list, or a set of flags from an enum, and shows the choice
 * as its caption. Values are chosen from a generated drop-down whose items are tagged with their
 * value, or, with the drop-down off, by stepping through the list on each use. In flag mode
 * ValueIndex holds the combined flag bits rather than an index. Each drop-down item then toggles
 * its bit and is highlighted while that bit is set.
 */
using System;

namespace prirotra.Interface
{
    public class ValueBox : DropDownMenuControl
    {
        private int valueIndex;
        private bool useDropDown = true;
        private object[] values;
        private int[] enumVals;

        /// <summary>
        /// Turning the drop-down off clears its items, and turning it back on rebuilds them from
        /// the current values.
        /// </summary>
        public bool UseDropDownMenu
        {
            get
            {
                return useDropDown;
            }
            set
            {
                if (!value && useDropDown)
                    ClearMenu();
                else if (value && !useDropDown)
                    buildDropDown();
                useDropDown = value;
            }
        }
        public bool ValuesAsFlagEnum { get; private set; }
        public int ValueIndex
        {
            get
            {
                return valueIndex;
            }
            set
            {
                // In list mode an index outside Values throws IndexOutOfRangeException. In flag
                // mode the names of the set flags are read from the drop-down items and joined
                // with commas, or the text is [None]; for example, bits 5 with flags 1, 2 and 4
                // named A, B and C gives "A, C".
                valueIndex = value;

                if (!ValuesAsFlagEnum)
                {
                    if (value < 0 || value >= values.Length)
                        throw new IndexOutOfRangeException();

                    SetText(Value.ToString());
                }
                else
                {
                    string txt = "";
                    if (dropdown != null)
                    {
                        for (int i = 0; i < dropdown.ChildrenCount; i++)
                        {
                            if (HasFlag(valueIndex, enumVals[i]))
                            {
                                ((TextControl)dropdown[i]).TextForeColor = Style.HighlightColor;
                                txt += values[i] + ", ";
                            }
                            else
                                ((TextControl)dropdown[i]).TextForeColor = null;
                        }
                    }
                    if (txt.Length > 0)
                        txt = txt.Substring(0, txt.Length - 2);
                    else
                        txt = "[None]";
                    SetText(txt);
                }
            }
        }
        public object[] Values
        {
            get
            {
                return values;
            }
            set
            {
                // don't reset choice unless it would actually be out of bounds
                values = value;

                // Flag mode clears all bits. The choice is set before the drop-down is rebuilt, so
                // highlighting applies to the old items.
                if (ValuesAsFlagEnum)
                    Value = 0;
                else if (ValueIndex < values.Length)
                    Value = values[ValueIndex];
                else
                    Value = values[0];
                if (useDropDown)
                    buildDropDown();
            }
        }
        public object Value
        {
            get
            {
                if (ValuesAsFlagEnum)
                {
                    return ValueIndex;
                }

                if (Values != null)
                    return Values[ValueIndex];
                return null;
            }
            set
            {
                // Flag mode converts the value to an int and stores it directly as the bit set.
                if (ValuesAsFlagEnum)
                {
                    ValueIndex = Convert.ToInt32(value);
                    return;
                }

                if (Values == null)
                    throw new Exception("Control does not contain a Values collection");

                // List mode matches by ToString, so values that print the same count as equal; a
                // value with no match throws.
                for (int i = 0; i < Values.Length; i++)
                {
                    if (Values[i].ToString() == value.ToString())
                    {
                        ValueIndex = i;
                        return;
                    }
                }
                throw new Exception("Value is not in the given values!");
            }
        }

        public ValueBox() : base("", null, DropDownMenuType.Vertical)
        {
            OnUse += choose;

        }
        /// <summary>
        /// Flag mode is switched on first so the Values setter takes the flag branch. enumVals and
        /// values are read at the same index, and setting Value afterwards highlights the freshly
        /// built items.
        /// </summary>
        public void MakeFlagEnumType(Type enumType, int defaultValue)
        {
            ValuesAsFlagEnum = true;

            prirotra.Tools.Enums.GetCleanFlagInfo(enumType, out this.enumVals, out values);
            Values = values;
            Value = defaultValue;
        }

        /// <summary>
        /// Stepping happens only in list mode with the drop-down off, and it wraps from the last
        /// entry back to the first.
        /// </summary>
        private void choose(prirotra.Tools.Point2 p, object sender)
        {
            if (Values == null || Values.Length == 0)
                return;

            if (!UseDropDownMenu)
            {
                if (!ValuesAsFlagEnum)
                {
                    if (ValueIndex + 1 >= Values.Length)
                        ValueIndex = 0;
                    else
                        ValueIndex++;
                }
            }
        }
        /// <summary>
        /// Each item carries either its flag bit or its value in Tag, which chooseVal reads back
        /// from the sender.
        /// </summary>
        private void buildDropDown()
        {
            ClearMenu();

            for (int i = 0; i < values.Length; i++)
            {
                DropDownMenuControl c = AddMenu(values[i].ToString(), chooseVal);

                if (ValuesAsFlagEnum)
                    c.Tag = enumVals[i];
                else
                    c.Tag = values[i];

                
            }
        }
        /// <summary>
        /// In flag mode the chosen bit is toggled: with bits 5, flag 4 gives 1 and flag 2 gives 7.
        /// In list mode the item's tagged value is selected.
        /// </summary>
        private void chooseVal(prirotra.Tools.Point2 p, object sender)
        {
            if (ValuesAsFlagEnum)
            {
                int chosenFlag = (int)((Control)sender).Tag;
                if (!HasFlag(valueIndex, chosenFlag))
                    ValueIndex |= chosenFlag;
                else
                    ValueIndex &= ~chosenFlag;
            }
            else
                Value = ((Control)sender).Tag;
        }
        /// <summary>
        /// True when any bit of flag is also set in obj.
        /// </summary>
        private bool HasFlag(int obj, int flag)
        {
            return (obj & flag) != 0;
        }
    }
}
