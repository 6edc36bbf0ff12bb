/*
 * Constructors and listing for daily menus; without a context the base creates and owns one, and
 * List loads every daily menu into memory.
 */
using System.Collections.Generic;
using System.Linq;
using Obedar.Managers.Interfaces;
using Obedar.Model;

namespace Obedar.Managers
{
	public partial class DailyMenuManager : ManagerBase, IDailyMenuManager
	{
		public DailyMenuManager() : this(null)
		{
		}

		public DailyMenuManager(ObedarContext db)
			: base(db)
		{
		}

		public IEnumerable<DailyMenu> List()
		{
			return this.DatabaseContext.DailyMenus.ToList();
		}
	}
}
