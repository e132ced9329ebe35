using System;


namespace Zalvazo.Devices 
{
	/// <summary>
	/// Class representing a generic device.
	/// </summary>
	public class GroupedDevice : ZalvazoDevice
	{
		#region Instructions and Commands

		/// <summary>
		/// This contains an enumeration of possible instructions.
		/// </summary>
		public enum Instruction : byte
		{
			/// <summary>Send this instruction to set a value</summary>
			Command = 0 ,
			/// <summary>Send this instruction to broadcast a value to the whole group</summary>
			Set = 1 ,
			/// <summary>Send this instruction to retrieve a value</summary>
			Get = 2 ,
		}

		/// <summary>
		/// This contains an enumeration of possible commands.
		/// </summary>
		public enum Command : byte
		{
			/// <summary>Changes operaton mode</summary>
			Mode = 1 ,
			/// <summary>Sets LED brightness</summary>
			LedBrightness = 2 ,
			/// <summary>Sets the LED colour (R, G, B)</summary>
			Rgb = ProjectChoices.GroupRgbCommand ,
		}

		/// <summary>
		/// This contains an enumeration of possiblu unique IDs
		/// that a feature can have.
		/// </summary>
		public enum FeatureId : byte
		{
			/// <summary>Defines the features group id</summary>
			DeviceGroup	= 8,
			/// <summary>Send group command to all devices in this device group</summary>
			GroupCommands = 9	
		}

		#endregion	// Category Instructions and Commands

		#region Construction

		/// <summary>
		/// The constructor for devices.
		/// </summary>
		public GroupedDevice(string linkName) : base(linkName)
		{
		}

		#endregion	// Category Construction

		#region Properties

		/// <summary>
		/// This property returns the interface guid that must be used for
		/// obtaining an interface list for this device.
		/// </summary>
		public static Guid InterfaceGuid
		{
			get
			{
				return new Guid("EFD7041D-D262-4fb8-9435-3AA13700DF8F");
			}
		}

		/// <summary>
		/// Returns the group id or Guid.Empty if the device is not
		/// a member of the group.
		/// </summary>
		public Guid GroupId
		{
			get
			{
				// Feature report: byte 0 holds the report id and bytes 1–16 hold the group GUID.
				byte[] request = this.BuildPacket( FeatureId.DeviceGroup );
				int retval = request == null ? -1 : this.GetFeature( ref request );
				// Any nonzero result from GetFeature is treated as "not in a group".
				if ( retval == 0 )
				{
					byte[] byteId = new byte[16];
					Array.Copy( request, 1, byteId, 0, byteId.Length);
					return new Guid( byteId );
				}
				else
				{
					return Guid.Empty;
				}
			}
		}
		
		#endregion	// Category Properties

		#region Helpers

		/// <summary>
		/// Helper;  Builds a feature packet, or null when the device gives no report length
		/// </summary>
		private static byte[] BuildPacket( HidDevice device, FeatureId id )
		{
			// Sized to the device's feature report length, so any payload, plus the 3 header
			// bytes, must fit within it.
			byte[] req = new byte[device.Capabilities.FeatureReportByteLength];
			if ( req.Length == 0 )
			{
				return null;
			}
			req[0] = (byte)id;
			return req;
		}

		/// <summary>
		/// Helper method;  Builds a feature packet
		/// </summary>
		private byte[] BuildPacket( FeatureId id )
		{
			return BuildPacket(this, id);
		}

		#endregion // Category Helpers

		#region Methods

		/// <summary>
		/// Sends a command to all devices in the device group
		/// </summary>
		/// <param name="instruction">The instruction</param>
		/// <param name="command">the command</param>
		/// <param name="data">the data</param>
		public static int SendGroupCommand( HidDevice device, Instruction instruction, Command command, byte[] data )
		{
			byte[] req = BuildPacket(device, FeatureId.GroupCommands);
			if (req == null)
			{
				return -1;
			}
			// Layout: byte 0 is the report id, byte 1 the instruction, byte 2 the command, and
			// bytes 3 onward the data.
			req[1] = (byte)instruction;
			req[2] = (byte)command;
			if (data != null) 
			{
				// Data longer than the report length minus 3 makes Array.Copy throw.
				Array.Copy(data, 0, req, 3, data.Length);
			}
			return device.SetFeature( req );
		}

		/// <summary>
		/// Sends a command to all devices in the device group
		/// </summary>
		/// <param name="instruction">The instruction</param>
		/// <param name="command">the command</param>
		public int SendGroupCommand( Instruction instruction, Command command)
		{
			return SendGroupCommand( this, instruction, command, null );
		}

		/// <summary>
		/// Sends a command to all devices in the device group
		/// </summary>
		/// <param name="instruction">The instruction</param>
		/// <param name="command">the command</param>
		/// <param name="data">the data</param>
		public int SendGroupCommand( Instruction instruction, Command command, byte[] data )
		{
			return SendGroupCommand( this, instruction, command, data );
		}
		
		#endregion// Category Methods
	}
}
