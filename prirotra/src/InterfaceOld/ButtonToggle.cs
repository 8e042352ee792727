/*
 * Makes a labelled button cycle ToggleValue from 0 up to ToggleOptions - 1 on each use. The
 * caption shows either a custom string or "name: status". When built from an xWatchBool or
 * xWatchInt, each use writes the new value back to that watch, and the watch's Name becomes the
 * button's RegistryName. That requires Button.Initialize to have run first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;
using static prirotra.Ward;

namespace prirotra.InterfaceOld
{
    public class ButtonToggle : ButtonLabeled
    {

        /// <summary>
        /// The option count becomes the array's length. For example, three strings give three
        /// options.
        /// </summary>
        public string[] CustomStrings
        {
            get
            {
                return customStrings;
            }
            set
            {
                customStrings = value;
                SetLabel();
                ToggleOptions = customStrings.Length;
            }
        }

        protected int ToggleOptions = 2;
        public int ToggleValue;

        private string[] customStrings;
        private string labelText = "";

        private xWatchBool bwatch;
        private xWatchInt iwatch;

        public ButtonToggle()
        {
            onUse += Toggle;
            
        }

        /// <summary>
        /// Value true is stored as 1 and false as 0; Toggle and the lambda below both write
        /// that mapping back on every use.
        /// </summary>
        public ButtonToggle(xWatchBool regVar)
        {
            RegistryName = regVar.Name;

            onUse += Toggle;
            if (regVar.Value)
            {
                ToggleValue = 1;
            }
            else
            {
                ToggleValue = 0;
            }
            onUse += () =>
            {
                if (ToggleValue == 0)
                {
                    regVar.Value = false;
                }
                else
                {
                    regVar.Value = true;
                }
            };

            bwatch = regVar;
            // Keeps only the text after the last dot, so "Video.Fullscreen" shows as "Fullscreen".
            // A name without a dot is kept whole, because LastIndexOf returns -1.
            labelText = regVar.FriendlyName.Substring(regVar.FriendlyName.LastIndexOf('.') + 1);
            SetLabel();
        }

        public ButtonToggle(xWatchInt regVar, int OptionsCount)
        {
            RegistryName = regVar.Name;

            onUse += Toggle;

            ToggleOptions = OptionsCount;
            ToggleValue = (int)regVar;
            // Added after Toggle, so the watch receives the already incremented value.
            onUse += () =>
            {
                regVar.Value = ToggleValue;
            };

            iwatch = regVar;
            labelText = regVar.FriendlyName;
            SetLabel();
        }

        public void Toggle()
        {
            // Wraps to 0 at the option count. For example, with 3 options the value 2 becomes 3,
            // which resets to 0.
            ToggleValue++;
            if(ToggleValue >= ToggleOptions)
            {
                ToggleValue = 0;
            }
            SetLabel();
            if(bwatch != null)
            {
                bwatch.Value = (ToggleValue == 0 ? false : true);
            }
            if (iwatch != null)
            {
                iwatch.Value = ToggleValue;
            }
        }

        public override string LabelText
        {
            get
            {
                return labelText;
            }
            set
            {
                // Assignments are ignored because the caption is always built by SetLabel from
                // labelText and the current value.
                return;
            }
        }

        private void SetLabel()
        {
            // A custom string is used when one exists for the index. Otherwise the status is
            // appended, for example "Fullscreen: true" for value 1 of two options.
            if (CustomStrings != null && ToggleValue < CustomStrings.Length)
            {
                base.LabelText = CustomStrings[ToggleValue];
            }
            else
            {
                base.LabelText = labelText + ": " + GetToggleStatus();
            }
        }

        protected string GetToggleStatus()
        {
            // Two options read as false or true. Any other count shows the number itself.
            if (ToggleOptions == 2)
            {
                return (ToggleValue == 0 ? "false" : "true");
            }
            else
            {
                return ToggleValue.ToString();
            }
        }
    }
}
