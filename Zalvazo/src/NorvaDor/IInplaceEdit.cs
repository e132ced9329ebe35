namespace NorvaDor
{
	/// <summary>
	/// An in-place editor that an InplaceEditManager opens, saves and closes.
	/// </summary>
	public interface IInplaceEdit
	{
		/// <summary>
		/// Writes the edited value back to what is being edited.
		/// </summary>
		void SaveInplaceEdits();
		/// <summary>
		/// Removes the editor; cancelled tells whether the edit was discarded.
		/// </summary>
		void CloseInplaceEditor(bool cancelled);
		void SetManager(InplaceEditManager manager);
	}

	/// <summary>
	/// What an in-place editor tells when the user ends the edit.
	/// </summary>
	public interface ICloseInplaceEdits
	{
		/// <summary>
		/// Ends the open edit, keeping the changes unless cancelled is true.
		/// </summary>
		void Close(bool cancelled);
	}
}
