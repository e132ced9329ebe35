namespace NorvaDor
{
	/// <summary>
	/// Keeps the one open in-place editor: saves it unless cancelled, then closes it.
	/// </summary>
	public class InplaceEditManager : ICloseInplaceEdits
	{
		private IInplaceEdit m_edit;

		/// <summary>
		/// Makes edit the open editor; an editor still open is closed first, keeping its changes.
		/// </summary>
		public void Begin(IInplaceEdit edit)
		{
			Close(false);
			m_edit = edit;
			edit.SetManager(this);
		}

		public void Close(bool cancelled)
		{
			IInplaceEdit edit = m_edit;
			if (edit == null)
				return;
			m_edit = null;
			if (!cancelled)
				edit.SaveInplaceEdits();
			edit.CloseInplaceEditor(cancelled);
		}
	}
}
