/*
 * Shows one radio button per device profile slot, lets the user upload the current profile into
 * the checked slot or clear it, and lists the profile names stored in each slot. The constructor
 * builds the buttons and checks the one for the interface's SelectedProfile. Initialize must be
 * called afterwards to subscribe to events and set the enabled state, and Uninitialize undoes the
 * subscriptions. Each device operation runs on a new thread that takes the interface's device lock
 * with a fresh Guid, then reaches the buttons through Dispatcher.Invoke. A ManualResetEvent lets
 * only one name refresh run at a time.
 */
using System;
using System.CodeDom.Compiler;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zalvazo.RATPro.SlotIndication;
using Zalvazo.Devices;
using Zalvazo.Helpers;
using Zalvazo.StoredProfiler;
using ProfileDevice = Zalvazo.Devices.ProfileDevice;
using ProgressBar = System.Windows.Controls.ProgressBar;
using Localize=Pr0fileEditorForms.Localize;
namespace Zalvazo.RATPro
{
    public partial class ProfileUpload : UserControl
    {
        #region Member Variables
        /// <summary>
        /// Nothing uses this constant.
        /// </summary>
        private const int WAIT_TIMEOUT = 1000;
        private readonly Threading m_threadHelper = new Threading();
        /// <summary>
        /// Starts signalled so the first refresh may run. It is reset while a name-refresh thread
        /// runs, and set again when that thread ends or fails to get the device lock.
        /// </summary>
        private ManualResetEvent m_profileUpdateFinished = new ManualResetEvent(true);
        private RadioButton[] m_slots;
        private RatProInterface m_interface;
        #endregion

        public ProfileUpload(int startSlot, int slotCount, IProfileSlotVisual slotIndicator, RatProInterface ratInterface) : base()
        {
            InitializeComponent();

            // slotCount is the end slot, not a count: with startSlot 1 and slotCount 4 the array
            // holds three buttons, for slots 1, 2 and 3, at indexes 0 to 2.
            m_slots = new RadioButton[slotCount - startSlot];
            m_interface = ratInterface;

            CreateGrid(startSlot, slotCount, slotIndicator);
            // Checks the button whose slot matches the interface's SelectedProfile, before
            // Initialize has enabled anything.
            UpdateSelectedProfileSlot();
        }

        /// <summary>
        /// Returns the Slot of the first checked button. 255 marks that none is checked, which
        /// throws with the localized no-selection text, so callers must catch it. It reads
        /// IsChecked, so it must run on the UI thread.
        /// </summary>
        private byte ChosenProfileSlot
        {
            get
            {
                byte chosenSlot = 255;
                for (int loop = 0; loop < m_slots.Length; ++loop)
                {
                    if (m_slots[loop].IsChecked == true)
                    {
                        chosenSlot = ((IProfileSlotVisual)m_slots[loop].Tag).Slot;
                        break;
                    }
                }

                if (chosenSlot == 255)
                {
                    throw new Exception(Localize.NoProfileSelected);
                }
                return chosenSlot;
            }
        }

        public void Initialize()
        {
            ApplyLocalizationStrings();
            m_interface.SelectedProfileChanged += Event_SelectedProfileChanged;
            m_interface.ProfileDeviceUpdated += Event_ProfileDeviceUpdated;

            // register for events
            ProfileEvents.EventsInstance.Events.LanguageChanged.Register(Event_LanguageChanged);
            Branding.Mainstream.Mainstream.Instance.Explorer_IsVisible_Changed += Event_Explorer_IsVisible_Changed;
            // Sets IsEnabled from whether the interface has a device and, when it has one, starts
            // a name refresh.
            UpdateActiveStatus();
        }

        public void Uninitialize()
        {
            m_interface.SelectedProfileChanged -= Event_SelectedProfileChanged;
            m_interface.ProfileDeviceUpdated -= Event_ProfileDeviceUpdated;

            // un-register from events
            ProfileEvents.EventsInstance.Events.LanguageChanged.Unregister(Event_LanguageChanged);
            Branding.Mainstream.Mainstream.Instance.Explorer_IsVisible_Changed -= Event_Explorer_IsVisible_Changed;
        }

        public void UpdateLoadedProfiles()
        {
            // if the control is not enabled, it can't open the device..
            if (!this.IsEnabled)
            {
                return;
            }

            // is the profile update thread finished?
            if (m_profileUpdateFinished.WaitOne(0) == true)
            {
                // Reset before the thread starts, so a second call made meanwhile starts none.
                m_profileUpdateFinished.Reset();
                new Thread(Thread_UpdateLoadedProfiles).Start();
            }
        }


        #region Private Functions
        private void ApplyLocalizationStrings()
        {
            w_message.Text = Localize.UploadProfileDescription;
            w_clear.Content = Localize.Clear.ToUpper();
            w_apply.Content = Localize.Upload.ToUpper();
        }

        private void CreateGrid(int startSlot, int slotCount, IProfileSlotVisual slotIndicator)
        {
            Type visualType = slotIndicator.GetType();
            IProfileSlotVisual slot;

            // A fresh Guid gives this control's buttons a group of their own, so checking one
            // unchecks only its siblings here.
            string groupName = Guid.NewGuid().ToString();
            
            RadioButton button;
            Style styleItem = FindResource("RadioButton_Style1") as Style;

            // now put a loaded dummy in there.
            for (byte loop = (byte)startSlot; loop < slotCount; ++loop)
            {
                int arrayIndex = loop - startSlot;

                // create the visual
                slot = (IProfileSlotVisual)Activator.CreateInstance(visualType);
                slot.Text = string.Empty;
                slot.Slot = loop;
                slot.Margin = new Thickness(0, 2, 0, 2);

                // create the container with the visual inside..
                button = new RadioButton();
                button.GroupName = groupName;
                button.Content = slot;
                button.Style = styleItem;
                // Tag carries the visual, so the click handler, ChosenProfileSlot and the refresh
                // thread can get the slot number back from the button.
                button.Tag = slot;
                button.HorizontalContentAlignment = HorizontalAlignment.Left;
                button.Margin = new Thickness(0, 5, 0, 5);
                
                // A click sets the interface's SelectedProfile to that slot at once, apart from
                // Upload or Clear.
                button.Click += Event_Button_Click;

                // add the button to the container and our known list.
                m_slots[arrayIndex] = button;
                w_selectionContainer.Children.Add(button);
            }
        }

        private void UpdateActiveStatus()
        {
            // update the IsActive property
            if (m_interface.ProfileDevice == null)
            {
                this.IsEnabled = false;
            }
            else
            {
                // IsEnabled is set before UpdateLoadedProfiles is called, because that method
                // returns at once on a disabled control.
                this.IsEnabled = true;
                UpdateLoadedProfiles();
            }
        }
        #endregion


        #region Event_Function
        private void Event_Button_Click(object sender, RoutedEventArgs e)
        {
            RadioButton senderButton = (sender as RadioButton);
            IProfileSlotVisual slot = senderButton.Tag as IProfileSlotVisual;

            m_interface.SelectedProfile = slot.Slot;
        }

        private void UpdateSelectedProfileSlot()
        {
            for (int loop = 0; loop < m_slots.Length; ++loop)
            {
                // No button is unchecked here: the radio group unchecks the others when the match
                // is checked, and with no match the old check stays.
                if (((IProfileSlotVisual)m_slots[loop].Tag).Slot == m_interface.SelectedProfile)
                {
                    m_slots[loop].IsChecked = true;
                }
            }
        }
        #endregion


        #region Thread_Functions
        private void Thread_UpdateLoadedProfiles()
        {
            Guid lockCode = Guid.NewGuid();
            // A fresh Guid identifies this thread's hold on the device lock; the same code is
            // passed to unlock it.
            if (m_interface.LockProfileDevice(lockCode))
            {
                try
                {
                    IProfileSlotVisual slot;

                    // get all profiles
                    foreach (RadioButton button in m_slots)
                    {
                        // update textbox with the name of the profile
                        Dispatcher.Invoke(new Action(delegate
                        { 
                            // Each slot's name is read and written inside its own Invoke on the UI
                            // thread, so an exception from GetProfileName comes back to this
                            // thread and is shown below.
                            slot = (IProfileSlotVisual)button.Tag;
                            slot.Text = m_interface.GetProfileName(slot.Slot);
                        }));
                    }
                }
                catch (Exception exc)
                {
                    Dispatcher.Invoke(new Action(delegate
                    {
                        Branding.Mainstream.MessageBox.Show(string.Empty, exc.Message);
                    }));
                }
                finally
                {
                    // The gate is opened again whatever happened, so a later UpdateLoadedProfiles
                    // can start a new refresh.
                    m_profileUpdateFinished.Set();
                    m_interface.UnlockProfileDevice(lockCode);
                }
            }
            else
            {
                // Without the lock no names are read, but the gate still opens so a later call can
                // try again.
                m_profileUpdateFinished.Set();
                System.Windows.MessageBox.Show("Failed to obtain device lock.", "Thread_UpdateLoadedProfiles", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }


        private void Thread_Apply()
        {
            Guid lockCode = Guid.NewGuid();

            // tell everyone to save. We are actively doing something with this device now
            ProfileEvents.EventsInstance.Events.Command_SaveProfile.Broadcast(new Zalvazo.CustomArgs.NoArgs());
            // The lock is tried only after the save broadcast. The whole upload then runs inside
            // Invoke on the UI thread, since ChosenProfileSlot reads the radio buttons.
            if (m_interface.LockProfileDevice(lockCode))
            {
                Dispatcher.Invoke(new Action(delegate
                    {
                        // wrap the entire function in a try ... catch.. 
                        try
                        {
                            m_interface.SendProfileToDevice(ChosenProfileSlot);

                            // update the interface to show the device info, once the lock is
                            // released: the refresh takes it, and the box below waits for the user
                            m_interface.UnlockProfileDevice(lockCode);
                            UpdateLoadedProfiles();
                            Branding.Mainstream.MessageBox.Show("Completed", "Profile Upload Complete", Visibility.Collapsed);
                        }
                        catch (OutOfMemoryException exp)
                        {
                            string message = string.Format(Localize.StoredProfileTooManyActions, exp.Message);
                            Branding.Mainstream.MessageBox.Show(Localize.Apply, message);
                        }
                        catch (Exception exp)
                        {
                            Branding.Mainstream.MessageBox.Show(Localize.Apply, exp.Message);
                        }
                        finally
                        {
                            // Releases the lock on the paths where the slot choice or the send
                            // throws before the release inside the try block.
                            m_interface.UnlockProfileDevice(lockCode);
                        }
                    }));
            }
            else
            {
                System.Windows.MessageBox.Show("Failed to obtain device lock.", "Thread_Apply", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        private void Thread_Clear()
        {
            Guid lockCode = Guid.NewGuid();
            if (m_interface.LockProfileDevice(lockCode))
            {
                try
                {
                    // ChosenProfileSlot reads the radio buttons, so the clear runs on the UI
                    // thread. Exceptions thrown inside Invoke come back here and are shown on the
                    // UI thread too. The refresh starts once the lock is released, as after an upload.
                    Dispatcher.Invoke(new Action(delegate { m_interface.ClearProfile(ChosenProfileSlot); m_interface.UnlockProfileDevice(lockCode); UpdateLoadedProfiles(); }));
                }
                catch (Exception exp)
                {
                    Dispatcher.Invoke(new Action(delegate { Branding.Mainstream.MessageBox.Show(string.Empty, exp.Message); }));
                }
                finally
                {
                    m_interface.UnlockProfileDevice(lockCode);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("Failed to obtain device lock.", "Thread_Clear", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
        #endregion

        #region Event_Function
        private void Event_SelectedProfileChanged(object sender, EventArgs e)
        {
            // SelectedProfileChanged is passed through the thread helper's MakeThreadSafe before
            // the radio check is updated.
            m_threadHelper.MakeThreadSafe(UpdateSelectedProfileSlot);
        }

        private void Event_Clear_Click(object sender, RoutedEventArgs e)
        {
            // Clear and Upload each start a new thread and have no gate like the refresh, so
            // repeated clicks start more threads that compete for the device lock.
            new Thread(Thread_Clear).Start();
        }

        private void Event_Apply_Click(object sender, RoutedEventArgs e)
        {
            new Thread(Thread_Apply).Start();
        }
        private void Event_LeftMouseButton_Down(object sender, MouseButtonEventArgs e)
        {
            // Marks the mouse-down as handled so it is not routed further to parent elements.
            e.Handled = true;
        }

        private void Event_ProfileDeviceUpdated(object sender, EventArgs e)
        {
            // A device appearing or going away re-evaluates IsEnabled and, when there is a device,
            // refreshes the names.
            UpdateActiveStatus();
        }

        private void Event_LanguageChanged(Zalvazo.CustomArgs.NoArgs args)
        {
            ApplyLocalizationStrings();
        }

        private void Event_Explorer_IsVisible_Changed(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each change of the explorer's visibility asks for a refresh, which still honours
            // IsEnabled and the one-at-a-time gate.
            UpdateLoadedProfiles();
        }
        #endregion
    }
}
