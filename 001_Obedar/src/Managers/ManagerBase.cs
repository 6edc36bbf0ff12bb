/*
 * Base for managers that holds one database context, creating and owning it when none is passed
 * in.
 */
using System;
using System.Data.Entity;
using Obedar.Model;

namespace Obedar.Managers
{
	public class ManagerBase : IDisposable
	{
		private readonly ObedarContext db;
		private readonly Boolean isPrivateContainer;
		private Boolean isDisposed;

		public ObedarContext DatabaseContext
		{
			get { return db; }
		}

		public ManagerBase() : this(null)
		{
		}

		public ManagerBase(ObedarContext dbContext)
		{
			db = dbContext ?? new ObedarContext();
			isPrivateContainer = (dbContext == null);
		}
		public void Save()
		{
			db.SaveChanges();
		}

		~ManagerBase()
		{
			// The finalizer passes false, so it never touches the context.
			this.Dispose(false);
			GC.SuppressFinalize(this);
		}

		public void Dispose()
		{
			this.Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (isDisposed)
			{
				return;
			}

			// A context passed in belongs to the caller and is left open; repeat calls return
			// early through isDisposed.
			if (disposing && isPrivateContainer)
			{
				if (db != null)
				{
					db.Dispose();
				}
			}

			isDisposed = true;
		}
	}
}
