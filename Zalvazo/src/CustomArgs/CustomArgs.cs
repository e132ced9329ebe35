/*
 * Defines small event argument classes that carry a profile and controller, shift states, control
 * data and selection, opened or closed HID devices, and seeds. Each class stores its constructor
 * argument in a private field and exposes it only through a getter, so a receiver cannot replace
 * the payload. Parameterless constructors leave the field at its default: null for a Shift, and
 * Guid.Empty for a deleted shift id.
 */
using System;
using Zalvazo.Helpers;
using Zalvazo.Devices;
using BraveRia.Schema.SD;
using Zalvazo.DeviceSeeds;


namespace Zalvazo.CustomArgs
{
    #region Custom Objects for profile manager Event Handling
    /// <summary>
    /// CLSCompliant(false) tells the compiler to skip CLS checks on this type's public surface.
    /// Several other classes in this file carry the same attribute.
    /// </summary>
    [CLSCompliant(false)]
    public class NewProfileDataArgs
    {
        // Private Declarations
        private Profile pProfile;
        private Controller cController;

        // Constructors
        public NewProfileDataArgs(Profile profile, Controller controller)
        {
            // Both references are stored exactly as passed, and nothing rejects a null profile or
            // controller.
            pProfile = profile;
            cController = controller;
        }
        // Public Properties
        public Profile Profile
        {
            get { return pProfile; }
        }
        public Controller Controller
        {
            get { return cController; }
        }
    }

    [CLSCompliant(false)]
    public class ShiftStateAddedArgs
    {
        // Private Declarations
        private Shift shiftState = null;
        public Shift ShiftState
        {
            get { return shiftState; }
        }
        

        // Constructors
        public ShiftStateAddedArgs()
        {

        }
        public ShiftStateAddedArgs(Shift shift)
        {
            shiftState = shift;
        }
    }

    [CLSCompliant(false)]
    public class ShiftStateDeletedArgs
    {
        // Private Declarations
        private Guid shiftState = Guid.Empty;
        /// <summary>
        /// Holds Guid.Empty when the parameterless constructor was used, because a Guid field
        /// cannot be null.
        /// </summary>
        public Guid ShiftState
        {
            get { return shiftState; }
        }
        

        // Constructors
        public ShiftStateDeletedArgs()
        {

        }
        public ShiftStateDeletedArgs(Guid shift)
        {
            shiftState = shift;
        }
    }


    #region Custom Objects for profile setup Event Handling
    /// <summary>
    /// Has no fields or properties, so an instance carries no information beyond its type.
    /// </summary>
    public class ShiftStateDataChangeArgs
    {
        // Constructors
        public ShiftStateDataChangeArgs()
        {

        }
    }
    #endregion

    [CLSCompliant(false)]
    public class ShiftStateSelectionChangeArgs
    {
        // Private Declarations
        private Shift shiftState;
        public Shift ShiftState
        {
            get { return shiftState; }
        }


        // Constructors
        public ShiftStateSelectionChangeArgs()
        {

        }
        public ShiftStateSelectionChangeArgs(Shift shift)
        {
            shiftState = shift;
        }
    }

    /// <summary>
    /// The payload is typed as Object, so a receiver has to cast it back to whatever type the
    /// sender stored.
    /// </summary>
    public class ControlDataChangeArgs
    {
        // Private Declarations
        private Object oData;

        // Constructors
        public ControlDataChangeArgs(Object data)
        {
            oData = data;
        }

        // Public Accessors
        public Object Data
        {
            get { return oData; }
        }
    }

    /// <summary>
    /// The index is copied without a range check, so it can be negative or past the end of any list
    /// the receiver holds.
    /// </summary>
    public class ControlSelectionChangeArgs
    {
        // Private Declarations
        private int iIndex;

        // Constructors
        public ControlSelectionChangeArgs(int index)
        {
            iIndex = index;
        }

        // Public Accessors
        public int Index
        {
            get { return iIndex; }
        }
    }


    #region Custom Objects for HID Controller Event Handling
    /// <summary>
    /// Passes on the opened reader object itself. HidDeviceClosedArgs below carries only the link
    /// name string.
    /// </summary>
    [CLSCompliant(false)]
    public class HidDeviceOpenedArgs
    {
        private HidDeviceReader hrdHidDevice;
        public HidDeviceReader HidDevice 
        { 
            get { return hrdHidDevice; } 
        }

        public HidDeviceOpenedArgs(HidDeviceReader device)
        {
            hrdHidDevice = device;
        }
    }

    public class HidDeviceClosedArgs
    {
        private string sLinkName;
        public string LinkName
        {
            get { return sLinkName; }
        }

        public HidDeviceClosedArgs(string linkName)
        {
            sLinkName = linkName;
        }
    }
    #endregion

    #region Custom Objects for Seed Event Handling
    /// <summary>
    /// The seed reference is stored as given, and it can be null.
    /// </summary>
    [CLSCompliant(false)]
    public class SeedChangedArgs
    {
        private Seed sSeed;
        public Seed Seed
        {
            get { return sSeed; }
        }

        public SeedChangedArgs(Seed seed)
        {
            sSeed = seed;
        }
    }
    #endregion
    #endregion
}
