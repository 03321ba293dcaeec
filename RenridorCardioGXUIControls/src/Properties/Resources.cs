/*
 * Hands out the library's images through static properties, each built on demand by Blank at a
 * fixed size. Nothing is stored, so every read allocates anew and gives the caller its own bitmap
 * to dispose.
 */
using System.Drawing;

namespace Renridor.CardioGX.UI.Controls.Properties
{
    /// <summary>
    /// The control library's images. The art is not part of this repository: each image is a blank
    /// (transparent) placeholder of the size the controls lay out for.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Returns a new Bitmap on every call, and nothing is cached: two reads of the same
        /// property give two distinct objects that differ by reference, each holding its own GDI+
        /// image until disposed. A width or height of zero or less would make the Bitmap
        /// constructor throw ArgumentException; every size below is positive.
        /// </summary>
        private static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        /// <summary>
        /// Three 48 × 48 images, read once each by the PageExercise constructor for the power
        /// button's normal, hover and pressed looks.
        /// </summary>
        internal static Bitmap power_btn_mouse_over { get { return Blank(48, 48); } }
        internal static Bitmap power_btn_normal { get { return Blank(48, 48); } }
        internal static Bitmap power_btn_mouse_down { get { return Blank(48, 48); } }
        internal static Bitmap Remove_exersiser_MouseOver { get { return Blank(24, 24); } }
        internal static Bitmap Remove_exersiser_Normal { get { return Blank(24, 24); } }
        internal static Bitmap info_icon_normal { get { return Blank(24, 24); } }
        internal static Bitmap Question_mark_icon { get { return Blank(48, 48); } }
        internal static Bitmap Notification_icon { get { return Blank(48, 48); } }
        internal static Bitmap GroupCaloryBackground { get { return Blank(320, 120); } }
        /// <summary>
        /// Eleven images numbered 0 through 10, all 220 × 24, so switching between them does not
        /// change layout.
        /// </summary>
        internal static Bitmap calorie_indicator_0 { get { return Blank(220, 24); } }
        internal static Bitmap calorie_indicator_1 { get { return Blank(220, 24); } }
        internal static Bitmap calorie_indicator_2 { get { return Blank(220, 24); } }
        internal static Bitmap calorie_indicator_3 { get { return Blank(220, 24); } }
        internal static Bitmap calorie_indicator_4 { get { return Blank(220, 24); } }
        internal static Bitmap calorie_indicator_5 { get { return Blank(220, 24); } }
        internal static Bitmap calorie_indicator_6 { get { return Blank(220, 24); } }
        internal static Bitmap calorie_indicator_7 { get { return Blank(220, 24); } }
        internal static Bitmap calorie_indicator_8 { get { return Blank(220, 24); } }
        internal static Bitmap calorie_indicator_9 { get { return Blank(220, 24); } }
        internal static Bitmap calorie_indicator_10 { get { return Blank(220, 24); } }
        /// <summary>
        /// Four states each for the cold and hot sets, all 16 × 16; the radio-button sets below use
        /// the same sizes.
        /// </summary>
        internal static Bitmap check_cold_normal { get { return Blank(16, 16); } }
        internal static Bitmap check_cold_focused { get { return Blank(16, 16); } }
        internal static Bitmap check_cold_press { get { return Blank(16, 16); } }
        internal static Bitmap check_cold_disabled { get { return Blank(16, 16); } }
        internal static Bitmap check_hot_normal { get { return Blank(16, 16); } }
        internal static Bitmap check_hot_focused { get { return Blank(16, 16); } }
        internal static Bitmap check_hot_press { get { return Blank(16, 16); } }
        internal static Bitmap check_hot_disabled { get { return Blank(16, 16); } }
        internal static Bitmap radio_button_cold_normal { get { return Blank(16, 16); } }
        internal static Bitmap radio_button_cold_focused { get { return Blank(16, 16); } }
        internal static Bitmap radio_button_cold_press { get { return Blank(16, 16); } }
        internal static Bitmap radio_button_cold_disabled { get { return Blank(16, 16); } }
        internal static Bitmap radio_button_hot_normal { get { return Blank(16, 16); } }
        internal static Bitmap radio_button_hot_focused { get { return Blank(16, 16); } }
        internal static Bitmap radio_button_hot_press { get { return Blank(16, 16); } }
        internal static Bitmap radio_button_hot_disabled { get { return Blank(16, 16); } }
        /// <summary>
        /// For each of the four states, the _1 and _3 images are 8 pixels wide and _2 is 16, all 36
        /// high.
        /// </summary>
        internal static Bitmap black_m_button_normal_1 { get { return Blank(8, 36); } }
        internal static Bitmap black_m_button_normal_2 { get { return Blank(16, 36); } }
        internal static Bitmap black_m_button_normal_3 { get { return Blank(8, 36); } }
        internal static Bitmap black_m_button_disabled_1 { get { return Blank(8, 36); } }
        internal static Bitmap black_m_button_disabled_2 { get { return Blank(16, 36); } }
        internal static Bitmap black_m_button_disabled_3 { get { return Blank(8, 36); } }
        internal static Bitmap black_m_button_focused_1 { get { return Blank(8, 36); } }
        internal static Bitmap black_m_button_focused_2 { get { return Blank(16, 36); } }
        internal static Bitmap black_m_button_focused_3 { get { return Blank(8, 36); } }
        internal static Bitmap black_m_button_press_1 { get { return Blank(8, 36); } }
        internal static Bitmap black_m_button_press_2 { get { return Blank(16, 36); } }
        internal static Bitmap black_m_button_press_3 { get { return Blank(8, 36); } }
        internal static Bitmap button_pic_power { get { return Blank(24, 24); } }
        internal static Bitmap button_pic_power_disabled { get { return Blank(24, 24); } }
        internal static Bitmap renridor_logo_GX { get { return Blank(200, 60); } }
        internal static Bitmap accept_green_ok_yes_icon { get { return Blank(32, 32); } }
        internal static Bitmap hourglass_icone_5822_32 { get { return Blank(32, 32); } }
        internal static Bitmap cancel_icone_9292_48 { get { return Blank(32, 32); } }
    }
}
