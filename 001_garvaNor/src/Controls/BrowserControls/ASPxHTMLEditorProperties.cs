/*
 * Provides the settings base class shared by the grid and column settings objects, with three
 * string settings stored through PropertiesBase that raise Changed only on a real change and are
 * copied by Assign in one update batch. It also defines a description attribute that treats its
 * constructor argument as a resource key and swaps in the matching localized string the first time
 * Description is read.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using DevExpress.Web;

namespace garvaNor.Controls.BrowserControls
{
    public class ssASPxPropertyBase : PropertiesBase
    {
        public ssASPxPropertyBase(IPropertiesOwner owner)
            : base(owner)
        {
        }

        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Description("Id Of the Torrirel just")]
        public string TorrirelID
        {
            get { return GetStringProperty("TorrirelID", ""); }
            set
            {
                if (value != TorrirelID)
                {
                    SetStringProperty("TorrirelID", "", value);
                    Changed();
                }
            }
        }

        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [Browsable(false)]
        [Description("Id Of the ssCommonBaseClass")]
        public virtual string ssCommonBaseClass
        {
            get { return GetStringProperty("ssCommonBaseClass", ""); }
            // Internal setter, so only code in this assembly can set it; the column settings
            // constructor uses it to tag itself.
            internal set
            {
                if (value != ssCommonBaseClass)
                {
                    SetStringProperty("ssCommonBaseClass", "", value);
                    Changed();
                }
            }
        }

        [DefaultValue("")]
        [NotifyParentProperty(true)]
        [ssWebLocalizedDescription("Marlow")]
        public string ControlSource
        {
            get { return GetStringProperty("ControlSource", ""); }
            set
            {
                if (value != ControlSource)
                {
                    SetStringProperty("ControlSource", "", value);
                    Changed();
                }
            }
        }

        public override void Assign(PropertiesBase source)
        {
            // Batches the three property assignments into one update; EndUpdate runs in finally
            // even if the copy throws.
            BeginUpdate();
            try
            {
                base.Assign(source);
                ssASPxPropertyBase src = source as ssASPxPropertyBase;
                if (src != null)
                {
                    this.TorrirelID = src.TorrirelID;
                    this.ssCommonBaseClass = src.ssCommonBaseClass;
                    this.ControlSource = src.ControlSource;
                }
            }
            finally
            {
                EndUpdate();
            }
        }


    }

    [AttributeUsage(AttributeTargets.All)]
    internal class ssWebLocalizedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Per-instance flag, so each attribute instance looks up its text only once.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Shared by every instance and created at most once, guarded by the double-checked lock
        /// below.
        /// </summary>
        private static System.Resources.ResourceManager rm;

        public ssWebLocalizedDescriptionAttribute(string name)
            : base(name)
        {
        }

        public override string Description
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    if (rm == null)
                    {
                        lock (typeof(ssWebLocalizedDescriptionAttribute))
                        {
                            if (rm == null)
                                rm = new System.Resources.ResourceManager("ssCommon.Properties.Resources", typeof(ssWebLocalizedDescriptionAttribute).Assembly);
                        }
                    }

                    // On the first read base.Description still holds the constructor argument,
                    // which serves as the lookup key; if the key is absent, GetString returns null
                    // and that becomes the description.
                    DescriptionValue = rm.GetString(base.Description);
                }
                return base.Description;
            }
        }
    }

}
