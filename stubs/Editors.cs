// Stand-in for the DevExpress WinForms editors (XtraEditors and its Repository and Controls
// namespaces), built on System.Windows.Forms with only what the library and the example call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class XtraUserControl : UserControl { }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
    }

    public class SimpleButton : Button { }

    public class SplitterControl : Splitter { }

    /// <summary>
    /// An up-down editor whose settings and events live in Properties. An arrow click raises Spin
    /// first and steps the value only when no handler set Handled.
    /// </summary>
    public class SpinEdit : NumericUpDown
    {
        public SpinEdit()
        {
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
            ValueChanged += (s, e) => Properties.RaiseEditValueChanged(this);
        }

        public RepositoryItemSpinEdit Properties { get; internal set; } = new RepositoryItemSpinEdit();

        public object EditValue
        {
            get { return Value; }
            set { Value = Convert.ToDecimal(value); }
        }

        public override void UpButton() { Step(true); }

        public override void DownButton() { Step(false); }

        private void Step(bool up)
        {
            SpinEventArgs e = new SpinEventArgs(up);
            Properties.RaiseSpin(this, e);
            if (e.Handled) return;
            decimal value = Value + (up ? 1 : -1);
            if (Properties.MaxValue > Properties.MinValue)
                value = Math.Max(Properties.MinValue, Math.Min(value, Properties.MaxValue));
            Value = value;
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// The settings and events shared by the spin editors made from it; the events are raised
    /// with the editor as sender.
    /// </summary>
    public class RepositoryItemSpinEdit : ISupportInitialize
    {
        public bool AutoHeight { get; set; }
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
        public bool IsFloatValue { get; set; }
        public MaskProperties Mask { get; } = new MaskProperties();
        public string Name { get; set; }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }

        public event SpinEventHandler Spin;
        public event EventHandler EditValueChanged;

        internal void RaiseSpin(SpinEdit editor, SpinEventArgs e) { Spin?.Invoke(editor, e); }

        internal void RaiseEditValueChanged(SpinEdit editor) { EditValueChanged?.Invoke(editor, EventArgs.Empty); }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class MaskProperties
    {
        public string EditMask { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public class EditorButton { }

    public class SpinEventArgs : EventArgs
    {
        public SpinEventArgs(bool isSpinUp) { IsSpinUp = isSpinUp; }

        public bool IsSpinUp { get; }
        public bool Handled { get; set; }
    }

    public delegate void SpinEventHandler(object sender, SpinEventArgs e);
}
