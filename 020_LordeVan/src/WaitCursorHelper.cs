/*
 * Shows the wait cursor on a form for the life of a using block and puts the previous cursor back
 * on Dispose.
 */
using System;
using System.Windows.Forms;

namespace LordeVan
{
	public class WaitCursorHelper : IDisposable
	{
		bool _disposed;
		Form _form;
		Cursor _origCursor;
		
		public WaitCursorHelper(Form form)
		{
			_form = form;
			ShowWaitCursor();
		}
		
		~WaitCursorHelper()
		{
			Dispose(false);
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// The finalizer path leaves the form untouched, and any error while restoring is
		/// swallowed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this._disposed) {
				if (disposing) {
					try {
						RestoreCursor();
					} catch {
					}
				}
				this._disposed = true;
			}
		}
		
		public void ShowWaitCursor()
		{
			// Repeated calls keep the first saved cursor.
			if (_origCursor != null)
				return;
			
			_origCursor = _form.Cursor;
			_form.Cursor = Cursors.WaitCursor;
		}
		
		public void RestoreCursor()
		{
			if (_origCursor != null) {
				_form.Cursor = _origCursor;
				_origCursor = null;
			}
		}
	}
}
