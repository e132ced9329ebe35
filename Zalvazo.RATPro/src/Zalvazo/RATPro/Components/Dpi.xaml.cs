/*
 * Edits a list of DPI values held in a shared DpiValues collection through a DpiControl widget.
 * LoadFromSettings pushes the stored mode count and values into the widget, and SaveToSettings
 * writes the widget's values back into the collection. Serialize, Deserialize and
 * SetFeaturePackets read only SettingReference, so widget edits not yet saved are left out of
 * them. SettingReference must be set before any of these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml;
using Zalvazo.Devices.Sensors;
using Zalvazo.Helpers;
namespace Zalvazo.RATPro.Components
{
    public partial class Dpi : UserControl, IProfileSetting
    {
        public Dpi()
        {
           
            InitializeComponent();
         
        }

        [System.ComponentModel.Category("DPI")]
        public System.Windows.Media.ImageSource Image
        {
            get   {  return w_image.Source; }
            set    {  w_image.Source = value; }
        }

        public Zalvazo.Branding.Mainstream.DpiControl Control
        {
            get { return this.w_dpiControl; }
        }

        /// <summary>
        /// The constructor does not assign this. Reset dereferences it, so it must be set before
        /// the reset button is used.
        /// </summary>
        public DpiValues Default{get;set;}
        public DpiValues SettingReference {get;set;}

        public void ApplyLocalizationStrings()
        {
            this.w_reset.Content = Pr0fileEditorForms.Localize.ResetToDefaults.ToUpper();
            this.w_description.Text = Pr0fileEditorForms.Localize.DpiControlDescriptionGeneric;
            this.w_dpiControl.ApplyLocalizationStrings();
        }

        public void Reset()
        {
            this.w_dpiControl.SetValues(Default.ToList().ToArray());
        }

        public XmlNode Serialize(XmlDocument xmlDoc, XmlNode parent)
        {
            return (this.SettingReference.Serialize(xmlDoc, parent));
        }

        public bool Deserialize(XmlNode parent)
        {
            return (this.SettingReference.Deserialize(Xml.FindNode(parent, this.SettingReference.XmlTag())));
        }

        public List<byte[]> SetFeaturePackets()
        {
            var packets = new List<byte[]>();
            // The buffer holds the report id plus the setting's Size bytes. For example, a Size of
            // 8 gives a 9-byte packet with the data at indexes 1 to 8.
            byte[] data = new byte[this.SettingReference.Size +1];
            data[0] = RatProInterface.REPORT_DPI;
            this.SettingReference.Serialize(ref data, 1);
            packets.Add(data);
            return packets;
        }

        public void LoadFromSettings()
        {
            // The widget's mode count is taken from the number of stored values, and then the
            // values themselves are pushed into it.
            this.w_dpiControl.DpiModes = (uint)this.SettingReference.Count; 
            this.w_dpiControl.SetValues(this.SettingReference.ToList().ToArray());
        }

        public void SaveToSettings()
        {        
            // Clearing and refilling the list keeps the same DpiValues instance, so any other
            // holder of SettingReference sees the new values.
            this.SettingReference.Clear();
            this.SettingReference.AddRange(this.w_dpiControl.DpiValues);
        }

        private void Event_Reset_Click(object sender, RoutedEventArgs e)
        {
            this.Reset();
        }
    }
}
