/*
 * Starts Access through COM and drives it with late-bound reflection calls. The constructor
 * creates the Access.Application object and turns any failure to do so into NotSupportedException.
 * NewCurrentDatabase or OpenCurrentDatabase sets the database, RunSQL and RunTables hand SQL text
 * to Access's DoCmd object, and CloseCurrentDatabase closes it. Dispose releases the COM
 * reference.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ELVAZO.NetworkClient.FileMaker
{
	public class AccessApplication : IDisposable
	{
		/// <summary>
		/// Null after Dispose; any later call then throws NullReferenceException, because
		/// InvokeMember calls GetType on it.
		/// </summary>
		private object _app = null;

		public AccessApplication()
		{
			try
			{
				// An unregistered ProgID throws, so that failure also reaches the catch below.
				_app = Microsoft.VisualBasic.Interaction.CreateObject("Access.Application");
			}
			catch (Exception)
			{
				throw new NotSupportedException("Auf dieser Arbeitsstation ist Microsoft Access nicht installiert und es kann keine Ausgabe im ACCDB Format erstellt werden.");
			}
		}

		public void NewCurrentDatabase(string filepath, AcNewDatabaseFormat FileFormat = AcNewDatabaseFormat.acNewDatabaseFormatUserDefault)
		{
			// Type.Missing fills the optional third COM parameter so that Access uses its own
			// default.
			InvokeMember(_app, "NewCurrentDatabase", new object[] { filepath, FileFormat, System.Type.Missing });
		}

		public void OpenCurrentDatabase(string filepath, AcNewDatabaseFormat FileFormat = AcNewDatabaseFormat.acNewDatabaseFormatUserDefault)
		{
			// Access reads the format from the file; its second argument is Exclusive, so it stays false.
			InvokeMember(_app, "OpenCurrentDatabase", new object[] { filepath, false, System.Type.Missing });
		}

		public void RunSQL(string sql)
		{
			// DoCmd is read anew on each call and then receives the SQL text unchanged.
			object DoCmd = InvokeGetProperty(_app, "DoCmd");
			InvokeMember(DoCmd, "RunSQL", new object[] { sql });
		}

		public void RunTables(string sql)
		{
			object DoCmd = InvokeGetProperty(_app, "DoCmd");
			InvokeMember(DoCmd, "RunSQL", new object[] { sql });
		}

		public void CloseCurrentDatabase()
		{
			InvokeMember(_app, "CloseCurrentDatabase");
		}

		private object InvokeMember(object obj, string member, params object[] args)
		{
			// The member is resolved by name at run time, so a misspelt member or a wrong argument
			// count fails only when the call is made.
			return obj.GetType().InvokeMember(
			  member,
			  BindingFlags.InvokeMethod
			  | BindingFlags.Public
			  | BindingFlags.Instance
			  | BindingFlags.DeclaredOnly
			  | BindingFlags.NonPublic,
			  null,
			  obj,
			  args
			);
		}

		private object InvokeGetProperty(object obj, string member)
		{
			// GetField is included with GetProperty so the name may resolve to a property or a
			// field; no arguments are passed.
			return obj.GetType().InvokeMember(
			  member,
			  BindingFlags.GetProperty
			  | BindingFlags.Public
			  | BindingFlags.Instance
			  | BindingFlags.DeclaredOnly
			  | BindingFlags.NonPublic
			  | BindingFlags.GetField,
			  null,
			  obj,
			  null
			);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_app != null)
				{
					// ReleaseComObject drops this wrapper's reference, and clearing the field
					// makes a second Dispose do nothing.
					if (Marshal.IsComObject(_app)) Marshal.ReleaseComObject(_app);
					_app = null;
				}
			}
		}

		public enum AcNewDatabaseFormat
		{
			acNewDatabaseFormatUserDefault = 0,
			acNewDatabaseFormatAccess2000 = 9,
			acNewDatabaseFormatAccess2002 = 10,
			acNewDatabaseFormatAccess2007 = 12,
		}

		public enum AcQuitOption
		{
			acQuitPrompt = 0,
			acQuitSaveAll = 1,
			acQuitSaveNone = 2,
		}
	}
}
