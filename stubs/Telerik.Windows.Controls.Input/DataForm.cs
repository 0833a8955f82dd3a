// Stand-in for the maker's data form (phone control library): one field per target property (the declared fields,
// or one for each writable property of the current item), each showing an editor (a text box, password box, check
// box, or for dates a grid holding a RadTimePicker). Commit checks IDataErrorInfo, writes the values back to the
// item and raises Committed.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Telerik.Windows.Controls.DataForm;
using Telerik.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.DataForm
{
    public class DataFieldCreatedEventArgs : EventArgs
    {
        public DataFieldCreatedEventArgs(DataField field)
        {
            this.AssociatedField = field;
        }

        public DataField AssociatedField { get; private set; }
    }

    public class DataFieldValueChangedEventArgs : EventArgs
    {
        public DataFieldValueChangedEventArgs(DataField field)
        {
            this.AssociatedField = field;
        }

        public DataField AssociatedField { get; private set; }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// This stub is a plain text box: the text is parsed when focus leaves it and shown in the "g"
    /// date and time format, unlike the real picker, which opens a selector for choosing a time.
    /// </summary>
    public class RadTimePicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(RadTimePicker), new PropertyMetadata(null, OnValueChanged));

        public event EventHandler ValueChanged;

        public DateTime? Value
        {
            get { return (DateTime?)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            DateTime parsed;
            if (DateTime.TryParse(this.Text, out parsed))
            {
                this.Value = parsed;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadTimePicker)d;
            picker.Text = picker.Value.HasValue ? picker.Value.Value.ToString("g") : string.Empty;
            EventHandler handler = picker.ValueChanged;
            if (handler != null)
            {
                handler(picker, EventArgs.Empty);
            }
        }
    }

    public class DataField : HeaderedContentControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(DataField), new PropertyMetadata(null, OnValueChanged));

        public string TargetProperty { get; set; }

        public string PropertyKey
        {
            get { return this.TargetProperty; }
        }

        public object Value
        {
            get { return this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        public FrameworkElement EditorElement
        {
            get { return this.Content as FrameworkElement; }
        }

        internal RadDataForm Owner { get; set; }

        internal PropertyInfo Property { get; set; }

        internal void Load(RadDataForm owner, object item)
        {
            this.Owner = null;
            this.Header = this.TargetProperty;
            this.Property = item == null ? null : item.GetType().GetProperty(this.TargetProperty);
            this.Value = this.Property == null ? null : this.Property.GetValue(item);
            Type type = this.Property == null ? typeof(string) : this.Property.PropertyType;
            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                var picker = new RadTimePicker { Value = (DateTime?)this.Value };
                picker.ValueChanged += (sender, e) => this.Value = picker.Value;
                var grid = new Grid();
                grid.Children.Add(picker);
                this.Content = grid;
            }
            else if (type == typeof(bool))
            {
                var checkBox = new CheckBox { IsChecked = (bool?)this.Value };
                checkBox.Click += (sender, e) => this.Value = checkBox.IsChecked == true;
                this.Content = checkBox;
            }
            else if (this.TargetProperty.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                var passwordBox = new PasswordBox { Password = Convert.ToString(this.Value) };
                passwordBox.PasswordChanged += (sender, e) => this.Value = passwordBox.Password;
                this.Content = passwordBox;
            }
            else
            {
                var textBox = new TextBox { Text = Convert.ToString(this.Value) };
                textBox.TextChanged += (sender, e) => this.Value = textBox.Text;
                this.Content = textBox;
            }

            this.Owner = owner;
        }

        internal void Save(object item)
        {
            if (this.Property != null && this.Property.CanWrite)
            {
                Type type = Nullable.GetUnderlyingType(this.Property.PropertyType) ?? this.Property.PropertyType;
                bool fits = this.Value == null || type.IsInstanceOfType(this.Value);
                this.Property.SetValue(item, fits ? this.Value : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(Convert.ToString(this.Value)));
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var field = (DataField)d;
            if (field.Owner != null)
            {
                field.Owner.OnDataFieldValueChanged(field);
            }
        }
    }

    [ContentProperty("Fields")]
    public partial class RadDataForm : RadControl
    {
        private object currentItem;

        static RadDataForm()
        {
            var fields = new FrameworkElementFactory(typeof(ItemsControl));
            fields.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Fields") { RelativeSource = RelativeSource.TemplatedParent });
            TemplateProperty.OverrideMetadata(typeof(RadDataForm), new FrameworkPropertyMetadata(new ControlTemplate(typeof(RadDataForm)) { VisualTree = fields }));
        }

        public RadDataForm()
        {
            this.DefaultStyleKey = typeof(RadDataForm);
            this.Fields = new ObservableCollection<DataField>();
        }

        public event EventHandler<EventArgs> Committed;

        public event EventHandler<DataFieldCreatedEventArgs> DataFieldCreated;

        public event EventHandler<DataFieldValueChangedEventArgs> DataFieldValueChanged;

        public ObservableCollection<DataField> Fields { get; private set; }

        public object CurrentItem
        {
            get
            {
                return this.currentItem;
            }

            set
            {
                object oldItem = this.currentItem;
                this.currentItem = value;
                this.OnCurrentItemChanged(oldItem, value);
                if (this.IsTemplateApplied)
                {
                    this.CreateFields();
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.CreateFields();
        }

        public DataField FindFieldByPropertyName(string propertyName)
        {
            return this.Fields.FirstOrDefault(field => field.TargetProperty == propertyName);
        }

        /// <summary>Writes the fields back to the item and raises Committed, unless the item reports an error.</summary>
        public void Commit()
        {
            if (this.currentItem == null)
            {
                return;
            }

            foreach (DataField field in this.Fields)
            {
                field.Save(this.currentItem);
            }

            var errorInfo = this.currentItem as IDataErrorInfo;
            if (errorInfo != null && this.Fields.Any(field => !string.IsNullOrEmpty(errorInfo[field.TargetProperty])))
            {
                return;
            }

            this.OnCommitted(EventArgs.Empty);
        }

        internal void OnDataFieldValueChanged(DataField field)
        {
            EventHandler<DataFieldValueChangedEventArgs> handler = this.DataFieldValueChanged;
            if (handler != null)
            {
                handler(this, new DataFieldValueChangedEventArgs(field));
            }
        }

        protected virtual void OnCommitted(EventArgs args)
        {
            EventHandler<EventArgs> handler = this.Committed;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected virtual void OnCurrentItemChanged(object oldItem, object newItem)
        {
        }

        private void CreateFields()
        {
            if (this.Fields.Count == 0 && this.currentItem != null)
            {
                foreach (PropertyInfo property in this.currentItem.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
                {
                    this.Fields.Add(new DataField { TargetProperty = property.Name });
                }
            }

            foreach (DataField field in this.Fields)
            {
                field.Load(this, this.currentItem);
                EventHandler<DataFieldCreatedEventArgs> handler = this.DataFieldCreated;
                if (handler != null)
                {
                    handler(this, new DataFieldCreatedEventArgs(field));
                }
            }
        }
    }
}
