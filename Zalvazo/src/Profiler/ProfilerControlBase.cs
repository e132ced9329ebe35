/*
 * Base for profiler controls that own a list of plugins and a device enumerator. The plugins' run
 * state starts as Paused. AddPlugin starts each new plugin and then pauses or stops it to match
 * that state. Start resumes the plugins when the state is Paused and starts them otherwise, and
 * Close stops the listener and every plugin, leaving the state Stopped. Subclasses call
 * StartDeviceEnumeration with an interface GUID. The enumerator then reports existing devices, and
 * later arrivals and removals, to the virtual handlers that the subclasses override.
 */
using System;
using System.Collections.Generic;
using Zalvazo.Devices;
using Zalvazo.Profiler.Plugins;

namespace Zalvazo.Profiler
{
    public abstract class ProfilerControlBase
    {
        #region Declarations

        /// <summary>
        /// Subclasses call this delegate to decide whether an arrived device is kept.
        /// </summary>
        public delegate bool IsDeviceValidDelegate(Device device);
        enum RunState { Running, Paused, Stopped };

        /// <summary>
        /// The state starts as Paused, so plugins added before Start are started and then paused at
        /// once.
        /// </summary>
        private RunState m_plugInState = RunState.Paused;
        private DeviceList m_deviceEnumerator = null;
        private List<IPlugin> m_pluginList = new List<IPlugin>();

        #endregion

        #region Constructor

        /// <summary>
        /// The delegate is not stored here; each subclass keeps its own copy.
        /// </summary>
        public ProfilerControlBase(IsDeviceValidDelegate isValid)
        { 
        }

        #endregion

        #region Public Methods
        public void Close()
        {
            // Before StartDeviceEnumeration there is no listener to stop; the plugins are stopped
            // either way.
            if (m_deviceEnumerator != null)
            {
                m_deviceEnumerator.StopListen();
            }
            StopPlugins();    
        }

        #endregion

        #region Virtual Public Methods

        public virtual void AddPlugin(IPlugin plugIn)
        {
            m_pluginList.Add(plugIn);

            // Every plugin is started when it is added. In the Running state it is left running,
            // because the switch has no case for Running.
            plugIn.Start();

            switch (PlugInState)
            {
                case RunState.Paused:
                    plugIn.Pause();
                    break;
                case RunState.Stopped:
                    plugIn.Stop();
                    break;
            }
        }

        public virtual void RemovePlugin(IPlugin plugin)
        {
            if (m_pluginList.Contains(plugin))
            {
                // Removing a plugin that is not in the list does nothing.
                plugin.Stop();
                m_pluginList.Remove(plugin);
            }
        }

        /// <summary>
        /// Plugins added before Start were started and paused, so they are resumed.
        /// </summary>
        public virtual void Start()
        {
            // After Close the state is Stopped, so a later Start calls Start on every plugin again
            // rather than Resume.
            if (PlugInState == RunState.Paused)
            {
                ResumePlugins();
            }
            else
            {
                StartPlugins();
            }
        }      
        
        #endregion

        #region Virtual Protected Methods

        protected virtual void StartDeviceEnumeration(Guid interfaceGuid)
        {
            // Each call creates a new enumerator and replaces the reference held in
            // m_deviceEnumerator.
            m_deviceEnumerator = new DeviceList(interfaceGuid);
            m_deviceEnumerator.OnDeviceAdded += new EventHandler<DeviceChangeEventArgs>(Event_OnDeviceAdded);
            m_deviceEnumerator.OnDeviceRemoved += new EventHandler<DeviceChangeEventArgs>(Event_OnDeviceRemoved);
            // The handlers are attached before existing devices are enumerated, so devices already
            // present also go through Event_OnDeviceAdded before listening for changes begins.
            m_deviceEnumerator.EnumerateExistingDevices();
            m_deviceEnumerator.StartListen();
        }

        /// <summary>
        /// Both handlers are empty by default; subclasses call them first and then handle the
        /// device.
        /// </summary>
        protected virtual void Event_OnDeviceAdded(object sender, DeviceChangeEventArgs e)
        { }

        protected virtual void Event_OnDeviceRemoved(object sender, DeviceChangeEventArgs e)
        { }
        
        #endregion

        #region Private Methods      

        void StartPlugins()
        {
            foreach (IPlugin plugIn in m_pluginList)
            {
                plugIn.Start();
            }

            m_plugInState = RunState.Running;
        }

        void PausePlugins()
        {
            foreach (IPlugin plugIn in m_pluginList)
            {
                plugIn.Pause();
            }

            m_plugInState = RunState.Paused;
        }

        void ResumePlugins()
        {
            foreach (IPlugin plugIn in m_pluginList)
            {
                plugIn.Resume();
            }

            m_plugInState = RunState.Running;
        }

        void StopPlugins()
        {
            foreach (IPlugin plugIn in m_pluginList)
            {
                plugIn.Stop();
            }

            m_plugInState = RunState.Stopped;
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// This returns the live list itself, so subclasses walk the same plugins that AddPlugin
        /// and RemovePlugin change.
        /// </summary>
        protected List<IPlugin> Plugins
        {
            get
            {
                return m_pluginList;
            }
        }

        #endregion

        #region Private Properties

        RunState PlugInState
        {
            get
            {
                return m_plugInState;
            }
        }

        #endregion

    }
}
