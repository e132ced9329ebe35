/*
 * Profiler control that keeps only Toronto devices whose Alias or Balias was registered as
 * supported. Callers register GUIDs with AddSupportedAlias or AddSupportedBalias before Start,
 * which starts or resumes the plugins through the base class and then enumerates the Toronto
 * interface. Each arrival is built by the overridable CreateDevice and checked against both lists.
 * A matching device is kept and given to every ITorontoDeviceAware plugin; any other device is
 * disposed. Removal matches link names without regard to case. A plugin added later receives every
 * device already kept. ProfileUploaded is a static event that FireProfileUploaded raises with a
 * null sender.
 */
using System;
using System.Collections.Generic;
using Zalvazo.Devices;
using Zalvazo.Profiler.Plugins;

namespace Zalvazo.Profiler
{
    public class TorontoProfilerControl : ProfilerControlBase
    {
        #region Declarations

        List<TorontoDevice> m_deviceList = new List<TorontoDevice>();
        List<Guid> m_supportedAliases = new List<Guid>();
        List<Guid> m_supportedBaliases = new List<Guid>();

        #endregion

        #region Constructors

        /// <summary>
        /// Calling through the base constructor is not supported.
        /// </summary>
        /// <param name="isValid"></param>
        public TorontoProfilerControl(ProfilerControlBase.IsDeviceValidDelegate isValid)
            : base(isValid)
        {
            // The base constructor has already run when this throws, so only the parameterless
            // constructor yields an object.
            throw new NotSupportedException("Use TorontoProfilerControl().");
        }

        public TorontoProfilerControl()
            : base(null)
        { 
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Raised when a profile was written into a device slot.
        /// </summary>
        public static event EventHandler<ProfileUploadedEventArgs> ProfileUploaded;

        public static void FireProfileUploaded(ProfileUploadedEventArgs e)
        {
            // Copying the event into a local means a handler that unsubscribes between the null
            // check and the call cannot make the call fail.
            EventHandler<ProfileUploadedEventArgs> handler = ProfileUploaded;
            if (handler != null)
            {
                // The sender is null because the event is static and has no instance to pass.
                handler(null, e);
            }
        }

        public void AddSupportedAlias(Guid alias)
        {
            // Duplicates are allowed; the lists are only checked with Contains when a device
            // arrives, so a GUID added later does not affect devices already seen.
            m_supportedAliases.Add(alias);
        }

        public void AddSupportedBalias(Guid balias)
        {
            m_supportedBaliases.Add(balias);
        }

        /// <summary>
        /// ProfileEditor overload - adds to currently connected devices if valid/aware.
        /// </summary>
        /// <param name="plugIn"></param>
        public override void AddPlugin(IPlugin plugIn)
        {
            // Connected devices are handed over before base.AddPlugin starts the plugin and then
            // pauses or stops it to match the current state.
            if (plugIn is ITorontoDeviceAware)
            {
                ITorontoDeviceAware deviceAwarePlugin = plugIn as ITorontoDeviceAware;

                foreach (TorontoDevice device in m_deviceList)
                {
                    deviceAwarePlugin.AddDevice(device);
                }
            }

            base.AddPlugin(plugIn);
        }

        public override void Start()
        {
            base.Start();

            StartDeviceEnumeration(TorontoDevice.InterfaceGuid);
        }

        protected override void Event_OnDeviceAdded(object sender, DeviceChangeEventArgs e)
        {
            base.Event_OnDeviceAdded(sender, e);

            try
            {
                // Alias and Balias are read from the device built here. Any exception from
                // building, checking or adding it is swallowed by the empty catch below.
                TorontoDevice device = CreateDevice(e.Device.LinkName);

                // One match is enough: a device with an unregistered Alias but a registered Balias
                // is still kept.
                if (m_supportedAliases.Contains(device.Alias) ||
                    m_supportedBaliases.Contains(device.Balias))
                {
                    m_deviceList.Add(device);
                    AddDeviceToPlugins(device);
                }
                else
                {
                    // A device of another alias is not kept, so its handle is released.
                    device.Dispose();
                }
            }
            catch { }

        }

        protected override void Event_OnDeviceRemoved(object sender, DeviceChangeEventArgs e)
        {
            base.Event_OnDeviceRemoved(sender, e);

            // The loop runs over a copy because matching devices are removed from m_deviceList
            // inside it.
            foreach (TorontoDevice device in new List<TorontoDevice>(m_deviceList))
            {
                if (string.Compare(e.Device.LinkName, device.LinkName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    // The device is disposed before it is removed from the list and from the
                    // plugins.
                    device.Dispose();
                    m_deviceList.Remove(device);
                    RemoveDeviceFromPlugins(device);
                }
            }

        }

        /// <summary>
        /// The Toronto interface of an arrived device; its alias and balias are read from it.
        /// </summary>
        protected virtual TorontoDevice CreateDevice(string linkName)
        {
            // This is virtual, so a subclass can supply its own TorontoDevice for a link name.
            return new TorontoDevice(linkName);
        }

        #endregion

        void AddDeviceToPlugins(TorontoDevice device)
        {
            foreach (IPlugin plugIn in Plugins)
            {
                // Only plugins that implement ITorontoDeviceAware receive the device; the others
                // are skipped.
                if (plugIn is ITorontoDeviceAware)
                {
                    (plugIn as ITorontoDeviceAware).AddDevice(device);
                }
            }            
        }

        void RemoveDeviceFromPlugins(TorontoDevice device)
        {
            foreach (IPlugin plugIn in Plugins)
            {
                // Removal reaches the same aware plugins that AddDeviceToPlugins and AddPlugin
                // supplied.
                if (plugIn is ITorontoDeviceAware)
                {
                    (plugIn as ITorontoDeviceAware).RemoveDevice(device);
                }
            }
        }
    }
}
