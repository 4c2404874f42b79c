// Replaces the WPF control ControlLib.NumericUpDown (assembly NumericUpDown), which is not served:
// a text box holding a number, with the members the plug-in's editors call.
using System;
using System.Globalization;
using System.Windows.Controls;

namespace ControlLib
{
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double oldValue, double newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double OldValue { get; private set; }
        public double NewValue { get; private set; }
    }

    public class NumericUpDown : UserControl
    {
        private readonly TextBox m_Text = new TextBox();
        private double m_Value;

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public NumericUpDown()
        {
            m_Text.Text = "0";
            // A typed number becomes the value when the box loses focus; other text is put back.
            m_Text.LostFocus += (sender, e) =>
            {
                double typed;
                if (double.TryParse(m_Text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out typed))
                    Value = typed;
                else
                    m_Text.Text = m_Value.ToString(CultureInfo.CurrentCulture);
            };
            Content = m_Text;
        }

        public double Value
        {
            get { return m_Value; }
            set
            {
                double old = m_Value;
                m_Value = value;
                m_Text.Text = value.ToString(CultureInfo.CurrentCulture);
                if (old != value && ValueChanged != null)
                    ValueChanged(this, new ValueChangedEventArgs(old, value));
            }
        }
    }
}
