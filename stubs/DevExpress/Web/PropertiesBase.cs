// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2), written from the callers in 001_garvaNor:
// the settings-object base that the Torrirel properties of the ASPx wrappers derive from.
using System;
using System.Collections.Generic;

namespace DevExpress.Web
{
    /// <summary>A control or column that owns a PropertiesBase (passed to its constructor).</summary>
    public interface IPropertiesOwner
    {
    }

    /// <summary>Named property values with defaults; a value equal to its default is not stored.</summary>
    public class PropertiesBase
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public PropertiesBase(IPropertiesOwner owner)
        {
            Owner = owner;
        }

        public IPropertiesOwner Owner { get; private set; }

        public virtual void Assign(PropertiesBase source)
        {
        }

        protected string GetStringProperty(string name, string defaultValue)
        {
            return (string)GetObjectProperty(name, defaultValue);
        }

        protected void SetStringProperty(string name, string defaultValue, string value)
        {
            SetObjectProperty(name, defaultValue, value);
        }

        protected object GetObjectProperty(string name, object defaultValue)
        {
            object value;
            return values.TryGetValue(name, out value) ? value : defaultValue;
        }

        protected void SetObjectProperty(string name, object defaultValue, object value)
        {
            if (Equals(value, defaultValue)) values.Remove(name);
            else values[name] = value;
        }

        // The values are read when the owner renders, so no owner needs telling of a change:
        // these three only mark where the callers group or announce their changes.
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        protected void Changed()
        {
        }
    }

    /// <summary>Marks a property that the designer's auto-format must leave alone.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AutoFormatDisableAttribute : Attribute
    {
    }
}
