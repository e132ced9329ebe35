using System;
using System.Text;
using Zalvazo.Exceptions;

namespace Zalvazo.Devices
{
    /// <summary>
    /// The programmable interface of a device: its alias and balias (which profiler serves it)
    /// and the profile it holds. Report ids and layout are in ProjectChoices.
    /// </summary>
    public class TorontoDevice : ZalvazoDevice
    {
        public TorontoDevice(string linkName) : base(linkName)
        {
        }

        /// <summary>
        /// This property returns the interface guid that must be used for
        /// obtaining an interface list for this device.
        /// </summary>
        public static Guid InterfaceGuid
        {
            get { return ProjectChoices.TorontoInterfaceGuid; }
        }

        /// <summary>The alias GUID, or Guid.Empty when it can't be read.</summary>
        public Guid Alias
        {
            get { return ReadGuid(ProjectChoices.TorontoAliasReport); }
        }

        /// <summary>The balias GUID, or Guid.Empty when it can't be read.</summary>
        public Guid Balias
        {
            get { return ReadGuid(ProjectChoices.TorontoBaliasReport); }
        }

        /// <summary>
        /// The profile held by the device ("" for none or when it can't be read). Setting it
        /// throws DeviceException when the device refuses the report.
        /// </summary>
        public string Profile
        {
            get
            {
                byte[] report = NewReport(ProjectChoices.TorontoProfileReport);
                if (report == null || GetFeature(ref report) != 0)
                {
                    return string.Empty;
                }
                return Helpers.RemoveNulls(Encoding.UTF8.GetString(report, 1, report.Length - 1));
            }
            set
            {
                byte[] report = NewReport(ProjectChoices.TorontoProfileReport);
                if (report == null)
                {
                    throw new DeviceException("Profile: the device gives no feature report.");
                }
                byte[] name = Encoding.UTF8.GetBytes(value ?? string.Empty);
                Array.Copy(name, 0, report, 1, Math.Min(name.Length, report.Length - 1));
                int result = SetFeature(report);
                if (result != 0)
                {
                    throw new DeviceException("Profile: SetFeature failed. Error code: " + result);
                }
            }
        }

        /// <summary>
        /// Clears the profile (an all-zero profile report).
        /// </summary>
        public void ClearProfile()
        {
            byte[] report = NewReport(ProjectChoices.TorontoProfileReport);
            int result = report == null ? -1 : SetFeature(report);
            if (result != 0)
            {
                PR("ClearProfile: SetFeature failed. Error code: " + result);
            }
        }

        internal override void PR(string msg)
        {
            Device.PR("TorontoDevice: ", msg);
        }

        /// <summary>
        /// A zeroed feature report with this id, or null when the device gives no report length.
        /// </summary>
        private byte[] NewReport(byte id)
        {
            byte[] report = new byte[Capabilities.FeatureReportByteLength];
            if (report.Length == 0)
            {
                return null;
            }
            report[0] = id;
            return report;
        }

        private Guid ReadGuid(byte id)
        {
            byte[] report = NewReport(id);
            if (report == null || report.Length < 17 || GetFeature(ref report) != 0)
            {
                return Guid.Empty;
            }
            byte[] bytes = new byte[16];
            Array.Copy(report, 1, bytes, 0, bytes.Length);
            return new Guid(bytes);
        }
    }
}
