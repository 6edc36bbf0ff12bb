/*
 * EF context for the five tables, and both constructors read the connection string named
 * DefaultConnection. The default constructor turns on lazy loading for the virtual navigation
 * properties. The second lets a caller switch off lazy loading and the DataAnnotations validation
 * done on save.
 */
using System.Data.Entity;

namespace Obedar.Model
{
    public class ObedarContext : DbContext
    {
        public ObedarContext()
            : base("name=DefaultConnection")
        {
            this.Configuration.LazyLoadingEnabled = true;
        }

        public ObedarContext(bool enableLazyLoading, bool validateOnSave)
            : base("name=DefaultConnection")
        {
            this.Configuration.LazyLoadingEnabled = enableLazyLoading;
            this.Configuration.ValidateOnSaveEnabled = validateOnSave;
        }


        public DbSet<Order> Orders { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Meal> Meals { get; set; }
        public DbSet<DailyMenu> DailyMenus { get; set; }
        public DbSet<MenuItem> MenuItems { get; set; }


    }
}
