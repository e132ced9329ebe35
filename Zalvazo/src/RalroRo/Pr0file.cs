/*
 * Loads a tree from a file or stream, keeps it as the current root and writes it back out.
 * Open(path) opens the file and hands the stream to Open(Stream), which parses it with Read_Pr0
 * into a schema-checked tree builder. Save writes the root in Unicode with WritePr0. New and Close
 * just clear the root.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BraveRia;
using BraveRia.Schema.SD;

namespace RalroRo
{
	public class Pr0file : IFile
	{	
		#region IFile Members
		public BraveRia.Base Root {get { return m_root; } set { m_root = value; } }
		private Encoding m_encoding = Encoding.Unicode;
		private BraveRia.Base m_root;
		
		public bool New()
		{
			m_root = null;
			return true;
		}
		
		/// <summary>
		/// A missing file or any other failure gives false instead of an exception.
		/// </summary>
		public bool Open(string path)
		{
			bool result = false;
			try
			{
				using (FileStream input = System.IO.File.Open(path, FileMode.Open, FileAccess.Read))
				{
					result = Open(input);
				}
			}
			catch (FileNotFoundException) {}
			catch (Exception) {result = false;}
			return result;
		}
		
		public bool Open(Stream input)
		{
			bool result = false;
			Read_Pr0 parser = new Read_Pr0();
			BraveRia.StrictTreebuilder.StrictTreebuilder treebuilder = new BraveRia.StrictTreebuilder.StrictTreebuilder();
			treebuilder.LoadSchemaProperties(BraveRia.Schema.SD.Schema.Instance);
			// The reader detects the encoding from a byte order mark, so Unicode files written by
			// Save read back correctly.
			using (StreamReader reader = new StreamReader(input, true))
			{
				try
				{
					result = parser.Read(reader, treebuilder);
				}
				catch (BraveRia.StrictTreebuilder.InvalidNodeException)
				{
					result = false;
				}
				catch (BraveRia.StrictTreebuilder.UnknownNodeException)
				{
					result = false;
				}
			}
			// If parsing fails, the previous root is kept.
			if (result)
			{
				m_root = treebuilder.Root;
			}
			return result;
		}
		
		/// <summary>
		/// Unlike Open, errors here propagate, so a returned value is always true.
		/// </summary>
		public bool Save(string path)
		{	
			using (FileStream output = System.IO.File.Open(path, FileMode.Create))
			{
				System.IO.StreamWriter writer = new StreamWriter(output, m_encoding);
				WritePr0 pr0Writer = new WritePr0();
				pr0Writer.Write(m_root, writer);
				// The writer buffers its text: it is flushed before the file closes.
				writer.Flush();
			}
			return true;
		}
		
		public virtual void Print(Control control)
		{
			
		}
		
		public void Close()
		{
			m_root = null;
		}
		#endregion
	}
}
