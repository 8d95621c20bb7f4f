/*
 * Describes the keyboard and mouse input and the kind of each record, which PrivotecCbas renders
 * as bracketed digits and short type codes.
 */
namespace Privotec.Cbas
{
    public class CbasKeyInput
    {
        /// <summary>
        /// GetKeyInfo renders this instance as "[0,0,0,0]".
        /// </summary>
        public static CbasKeyInput NoneKey { get; } = new CbasKeyInput { Ctrl_press = false, Shift_press = false, Alt_press = false, Key_value = 0 };
        public bool Ctrl_press { get; set; }
        public bool Shift_press { get; set; }
        public bool Alt_press { get; set; }

        public int Key_value { get; set; }
    }

    public class CbasMouseInput
    {
        public static CbasMouseInput NoneMouse { get; } = new CbasMouseInput
        {
            Left_value = CbasUserInput.none,
            Roll_value = CbasUserInput.none,
            Right_value = CbasUserInput.none,
        };

        /// <summary>
        /// GetMouseInfo renders this instance as "[1,0,0]".
        /// </summary>
        public static CbasMouseInput LeftButtonDown { get; } = new CbasMouseInput
        {
            Left_value = CbasUserInput.click,
            Roll_value = CbasUserInput.none,
            Right_value = CbasUserInput.none,
        };



        public CbasUserInput Left_value { get; set; } = CbasUserInput.none;

        public CbasUserInput Roll_value { get; set; } = CbasUserInput.none;

        public CbasUserInput Right_value { get; set; } = CbasUserInput.none;
    }

    public enum CbasBurying
    {
        action,
        status,
        show,
        dis
    }

    /// <summary>
    /// Each mouse slot reads only some of these values: left maps click through hover to 1-4, roll
    /// maps up_roll and down_roll to 1 and -1, and right maps only click to 1. Every other value
    /// renders as 0.
    /// </summary>
    public enum CbasUserInput
    {
        click,
        d_click,
        c_roll,
        hover,
        none,
        up_roll,
        down_roll,
    }
}
