using System;
using System.Windows.Forms;

namespace NorvaDor
{
	public abstract class InplaceEditBox : TextBox, IInplaceEdit
	{
		private ICloseInplaceEdits m_inplaceManager;
		private System.ComponentModel.IContainer components;

		#region IInplaceEdit Members

		public abstract void SaveInplaceEdits();

		public InplaceEditBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		
		public void CloseInplaceEditor(bool cancelled)
		{
			// Remove this edit box from the parent and dispose it
			Parent.Controls.Remove(this);
			Dispose();
		}
		
		public void SetManager(InplaceEditManager manager)
		{
			// Unlike the InplaceManager setter, this rejects null.
			if (manager == null)
			{
				throw new ArgumentNullException("manager");
			}
			m_inplaceManager = manager;
		}

		public ICloseInplaceEdits InplaceManager
		{
			get { return m_inplaceManager; }
			set { m_inplaceManager = value; }
		}
		
		#endregion

		#region Event

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// After the user presses Enter, close the edit box keeping the changes.
			// If the user presses Escape, close the edit box without saving changes.
			switch(e.KeyCode)
			{
				case Keys.Enter :
					// Enter passes false because the argument means "cancelled", so the edit is
					// kept.
					m_inplaceManager.Close(false);
					break;
				case Keys.Escape :
					// Escape passes true to discard the edit.
					m_inplaceManager.Close(true);
					break;
			}
			
			// The key still reaches the base handler after the manager has been told to close.
			base.OnKeyDown(e);
		}

		#endregion
		
		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

	}
}
