/*
 * Gives access to a set of data managers that all share one ObedarContext. Each manager is created
 * on first use, and all of them get the same context, so changes staged through any of them are
 * written together by SaveChanges. Disposing releases the context only if this object created it.
 */
using Obedar.Managers.Interfaces;
using System;

namespace Obedar.Managers
{
    public class Obedar : IDisposable
    {
        private readonly Model.ObedarContext context;
        /// <summary>
        /// True only when the constructor created the context. Dispose uses it to leave a
        /// caller-supplied context for the caller to dispose.
        /// </summary>
        private readonly bool isContextPrivate;
        private bool disposed;

        private IUserManager userManager;
        private IOrderManager orderManager;
        private IMealManager mealManager;
        private IDailyMenuManager dailyMenuManager;
        private IStatisticsManager statisticsManager;

        public IUserManager UserManager
        {
            get
            {
                // The first access creates the manager and stores it. Later accesses return that
                // same instance.
                if (userManager == null)
                    userManager = new UserManager(context);

                return userManager;
            }

        }

        public IOrderManager OrderManager
        {
            get
            {
                if (orderManager == null)
                    orderManager = new OrderManager(context);

                return orderManager;
            }
        }

        public IMealManager MealManager
        {
            get
            {
                if (mealManager == null)
                    mealManager = new MealManager(context);

                return mealManager;
            }
        }

        public IDailyMenuManager DailyMenuManager
        {
            get
            {
                if (dailyMenuManager == null)
                    dailyMenuManager = new DailyMenuManager(context);

                return dailyMenuManager;
            }
        }

        public IStatisticsManager StatisticsManager
        {
            get
            {
                if (statisticsManager == null)
                    statisticsManager = new StatisticsManager(context);

                return statisticsManager;
            }
        }
        #region Constructor, Dispose

        public Obedar()
            : this(null)
        { }

        public Obedar(Model.ObedarContext existingContext)
        {
            // If no context is passed, this object creates one and owns it.
            context = existingContext ?? new Model.ObedarContext();
            isContextPrivate = existingContext == null;
        }

        ~Obedar()
        {
            // The finalizer passes false, so the context is not disposed from the finalizer
            // thread.
            Dispose(false);
        }

        /// <summary>
        /// Saves changes.
        /// </summary>
        public void SaveChanges()
        {
            context.SaveChanges();
        }

        public void Dispose()
        {
            Dispose(true);

            // Cleanup has already run, so the finalizer call is no longer needed.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing && isContextPrivate)
                {
                    // Dispose managed resources.
                    if (context != null)
                        context.Dispose();
                }

                // There are no unmanaged resources to release.
            }
            // Once this is set, repeated Dispose calls do nothing.
            disposed = true;
        }
        #endregion

        /// <summary>
        /// The returned instance creates and owns its own context.
        /// </summary>
        public static Obedar CreateInstance()
        {
            return new Obedar();
        }
    }
}
