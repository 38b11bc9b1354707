using Xamarin.Forms;

namespace GaldeVia.CustomRenderers
{
    /// <summary>
    /// Entry for numbers (PIN, code, cost); the platform renderer draws it. A Keyboard set in
    /// XAML, such as Telephone for the phone number, replaces the numeric default.
    /// </summary>
    public class NumericEntry : Entry
    {
        public NumericEntry()
        {
            Keyboard = Keyboard.Numeric;
        }
    }
}
