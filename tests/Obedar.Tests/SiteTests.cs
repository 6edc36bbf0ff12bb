/*
 * Drives the served site through Browser: signing in with seeded accounts or swiping seeded card
 * numbers, then following links, filling forms and posting back as a user would. Assertions read
 * page text, so they must match the Slovak labels and messages exactly. A test that changes data
 * uses a new name from Stamp, a day far ahead, or a toggle that it undoes, and OrderCancelRestore
 * looks for a meal not yet ordered, so the tests can run again. Calendar days are posted as day
 * counts from 1 January 2000, the argument an ASP.NET Calendar postback uses.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Obedar.Tests
{
    /// <summary>What users do on the served site (scripts/site.sh start). A test that changes data has its own
    /// employee, day or meal, so the tests pass in any order and again.</summary>
    public class SiteTests
    {
        /// <summary>
        /// OrderCancelRestore looks only for these seeded names, so meals created by other tests
        /// are never ordered.
        /// </summary>
        private static readonly string[] SeededMeals = { "Pečené bravčové", "Bravčová roláda", "Hovädzí tokáň",
            "SETA DE POLLO", "Údený syr", "Špenátová", "Hŕstková polievka", "Cesnaková" };

        private static readonly CultureInfo Sk = new CultureInfo("sk-SK");

        /// <summary>
        /// A day counted from today, formatted without leading zeros in the invariant culture, as
        /// the pages show it and use in query strings.
        /// </summary>
        private static string Day(int days) => DateTime.Today.AddDays(days).ToString("d.M.yyyy", CultureInfo.InvariantCulture);

        /// <summary>
        /// Dividing ticks by 10000 gives milliseconds, and modulo 1000000 keeps 000000 to 999999.
        /// The value repeats every 1000 seconds, which is enough to make names differ between runs.
        /// </summary>
        private static string Stamp() => (DateTime.Now.Ticks / 10000 % 1000000).ToString("D6");

        /// <summary>
        /// Each call starts a new Browser, so sign-ins never share a session.
        /// </summary>
        private static Browser SignIn(string user, string password = "password") =>
            new Browser().Get("Default.aspx").Set("UserName", user, "Password", password).Press("Prihlásiť");

        /// <summary>
        /// Fills the card field and posts back that control with an empty argument, as if the
        /// reader had submitted it.
        /// </summary>
        private static Browser Swipe(Browser page, string card) =>
            page.Set("InputReader", card).Post("ctl00$MainContent$InputReader", "");

        /// <summary>
        /// Part 0 is the text before the first heading, part 1 the text after it.
        /// </summary>
        private static string[] Split(Browser page, string heading) => page.Text.Split(new[] { heading }, 0);

        /// <summary>
        /// The calendar argument is the number of days from 1 January 2000 to the chosen day.
        /// </summary>
        private static Browser PickDay(Browser page, int days) =>
            page.Post("ctl00$MainContent$Calendar1", (DateTime.Today.AddDays(days) - new DateTime(2000, 1, 1)).Days.ToString());

        /// <summary>Orders a seeded meal not yet ordered by the user, on the first of three days from firstDay
        /// (picked on the calendar after tomorrow) that has one, then cancels and restores the order.</summary>
        private static void OrderCancelRestore(Browser page, int firstDay, string heading, bool ordersFirst)
        {
            // Tries at most three days, stopping at the first with a free meal. Day offsets of 1
            // or less keep the day the page already shows; later days are picked on the calendar,
            // and the page must then show that day in its query.
            string meal = null;
            for (int day = firstDay; meal == null && day < firstDay + 3; day++)
            {
                if (day > 1)
                {
                    Assert.Equal("?date=" + Day(day), PickDay(page, day).Url.Query);
                }
                string[] parts = Split(page, heading);
                // ordersFirst tells which side of the heading holds the menu. On the kiosk the
                // orders come before the Jedálny lístok heading; on Orders.aspx they follow Moje
                // objednávky.
                string menu = parts[ordersFirst ? 1 : 0], orders = parts[ordersFirst ? 0 : 1];
                meal = SeededMeals.FirstOrDefault(m => menu.Contains(m) && !orders.Contains(m));
            }
            Assert.True(meal != null, "All seeded meals of these days ordered: scripts/db.sh fresh");
            // Orders the meal, then checks the state after each step: Aktívna, then Zrušená after
            // cancelling, then Aktívna again after restoring, so the order ends up active.
            page.Check(page.Row(meal)).Press("Objednať");
            Assert.Contains("Aktívna", page.Row(meal, "Zrušiť"));
            page.Click("Zrušiť", meal);
            Assert.Contains("Zrušená", page.Row(meal, "Obnoviť"));
            page.Click("Obnoviť", meal);
            Assert.Contains("Aktívna", page.Row(meal, "Zrušiť"));
        }

        [Fact]
        public void SignInRefusesAWrongPasswordAndSignsOut()
        {
            // A wrong password keeps the sign-in form. The same Browser then signs in, and after
            // signing out a protected page shows the form again.
            var page = SignIn("administrator", "wrong");
            Assert.Contains("Nesprávne meno alebo heslo.", page.Text);
            Assert.Contains("Prihlásenie", page.Text);
            page.Set("UserName", "administrator", "Password", "password").Press("Prihlásiť");
            Assert.DoesNotContain("Prihlásenie", page.Text);
            page.Click("Odhlásiť");
            Assert.Contains("Prihlásenie", page.Text);
            Assert.Contains("Prihlásenie", page.Get("Meals.aspx").Text);
        }

        [Fact]
        public void HomeShowsTheLinksOfTheRole()
        {
            Assert.Contains("Prihlásenie", new Browser().Get("Default.aspx").Text);
            // The administrator signs in with a capitalized login, which the test expects to work.
            // Each role's links appear as one line of text.
            string admin = SignIn("Administrator").Text, employee = SignIn("zamestnanec0").Text;
            Assert.Contains("Jedlá Jedálne lístky Štatistiky", admin);
            Assert.DoesNotContain("História objednávok", admin);
            Assert.Contains("Objednávky História objednávok", employee);
            Assert.DoesNotContain("Štatistiky", employee);
            // An employee asking for the statistics page ends up on Default.aspx, without the
            // admin link.
            var refused = SignIn("zamestnanec0").Get("Statistics.aspx");
            Assert.EndsWith("/Default.aspx", refused.Url.AbsolutePath);
            Assert.DoesNotContain("Štatistiky", refused.Text);
        }

        [Fact]
        public void MealsSortAndDeactivateAndActivateAMeal()
        {
            var page = SignIn("administrator").Get("Meals.aspx");
            // Reads cell i from every data row (rows whose first cell is a number) and flattens
            // its HTML to text.
            Func<int, string[]> column = i => Regex.Matches(page.Html, @"<tr>\s*<td>\d+</td>.*?</tr>", RegexOptions.Singleline)
                .Cast<Match>().Select(r => Browser.Flatten(Regex.Matches(r.Value, "<td>(.*?)</td>", RegexOptions.Singleline)[i].Value)).ToArray();
            page.Click("▼", "Id");
            // Each sort is checked by comparing the column with a sorted copy of itself. Id must
            // be numerically descending. Typ must put other types before Hlavné jedlo, because
            // false sorts before true. Cena must be ascending, read as Slovak decimals with a
            // comma.
            Assert.Equal(column(0).OrderByDescending(int.Parse), column(0));
            page.Click("▲", "Typ");
            Assert.Equal(column(2).OrderBy(t => t == "Hlavné jedlo"), column(2));
            page.Click("▲", "Cena");
            Assert.Equal(column(4).OrderBy(p => decimal.Parse(p, Sk)), column(4));

            // Deactivating and then activating leaves the seeded meal active for other tests.
            page.Click("Deaktivovať", "Hŕstková polievka");
            Assert.Contains("Obed Hŕstková polievka bol úspešne deaktivovaný.", page.Text);
            Assert.Contains("Deaktivovaný", page.Row("Hŕstková polievka", "Aktivovať"));
            page.Click("Aktivovať", "Hŕstková polievka");
            Assert.Contains("Obed Hŕstková polievka bol úspešne aktivovaný.", page.Text);
            Assert.Contains("Aktívny", page.Row("Hŕstková polievka", "Deaktivovať"));
        }

        [Fact]
        public void MealDetailsCreatesASoupAndRefusesAnEmptyName()
        {
            // Stamp makes the name new on each run; the price uses the Slovak decimal comma.
            string name = "Gulášová " + Stamp();
            var page = SignIn("administrator").Get("MealDetails.aspx")
                .Set("TypeDropDownList", "Polievka", "NameTextBox", name, "DescriptionTextBox", "s chlebom", "PriceTextBox", "2,50")
                .Press("Vytvoriť");
            Assert.Contains(name + " Polievka s chlebom 2,50 Aktívny", Browser.Flatten(page.Row(name)));

            // An empty name keeps the user on the form with a validation message, and nothing is
            // stored.
            page.Get("MealDetails.aspx").Set("NameTextBox", "", "DescriptionTextBox", "bez názvu", "PriceTextBox", "3,00").Press("Vytvoriť");
            Assert.EndsWith("/MealDetails.aspx", page.Url.AbsolutePath);
            Assert.Contains("Vyplňte Názov, prosím", page.Text);
            Assert.DoesNotContain("bez názvu", page.Get("Meals.aspx").Text);
        }

        [Fact]
        public void MealDetailsSavesAChangedPrice()
        {
            string name = "Cena " + Stamp();
            var page = SignIn("administrator").Get("MealDetails.aspx")
                .Set("TypeDropDownList", "Hlavné jedlo", "NameTextBox", name, "DescriptionTextBox", "na úpravu", "PriceTextBox", "4,00")
                .Press("Vytvoriť");
            // The meal id is taken from the edit link in the meal's row.
            string id = Regex.Match(page.Row(name), @"MealDetails\.aspx\?id=(\d+)").Groups[1].Value;
            page.Get("MealDetails.aspx?id=" + id).Set("PriceTextBox", "4,20").Press("Uložiť");
            Assert.Contains(name + " Hlavné jedlo na úpravu 4,20 Aktívny", Browser.Flatten(page.Get("Meals.aspx").Row(name)));
            // A browser drops only the line break that follows <textarea>.
            Assert.Equal("na úpravu", System.Net.WebUtility.HtmlDecode(Regex.Match(page.Get("MealDetails.aspx?id=" + id).Html,
                @"<textarea[^>]*>\r?\n?(.*?)</textarea>", RegexOptions.Singleline).Groups[1].Value));
        }

        [Fact]
        public void MenusRefuseThePastAndRemoveAndAddMeals()
        {
            // Yesterday's menu cannot be changed. Day 20 is well past the days from today to four
            // days ahead that the ordering tests use.
            var page = SignIn("administrator").Get("Menus.aspx?date=" + Day(-1));
            Assert.Contains("Minulé a dnešné jedálne lístky nie je možné meniť!", page.Text);

            page.Get("Menus.aspx?date=" + Day(20));
            // Checks every item on the menu and removes them. Items that have orders stay, with a
            // message, while Cesnaková must leave the menu part before the Jedlá na pridanie
            // heading.
            page.Check(page.Html, "MenuItemsListView").Press("Odstrániť z jedálneho lístka");
            Assert.Contains("nemohlo byť odstránené z jedálneho lístka. Už naň existujú objednávky na daný deň.", page.Text);
            Assert.DoesNotContain("Cesnaková", Split(page, "Jedlá na pridanie")[0]);

            // The search narrows the meals to add to names containing the typed text.
            page.Set("SearchTextBox", "Cesnak").Press("Hľadať");
            string toAdd = Split(page, "Jedlá na pridanie")[1];
            Assert.Contains("Cesnaková", toAdd);
            Assert.DoesNotContain("Špenátová", toAdd);

            // Adds back what it removed: the seed, run at each start, orders seeded meals on every menu.
            page.Set("SearchTextBox", "").Press("Hľadať");
            // With the search cleared, every listed meal is added back, including Cesnaková. The
            // page stays on the same date, and the list of meals to add is then empty.
            page.Check(page.Html, "MealsListView").Press("Pridať do jedálneho lístka");
            Assert.Equal("?date=" + Day(20), page.Url.Query);
            string[] menu = Split(page, "Jedlá na pridanie");
            Assert.Contains("Cesnaková", menu[0]);
            Assert.Contains("Žiadne jedlá.", menu[1]);
        }

        [Fact]
        public void OrdersOnTheWebOrderCancelAndRestore()
        {
            var page = SignIn("zamestnanec1").Get("Orders.aspx");
            // Today's calendar day number is absent from the page, so today cannot be picked for
            // ordering.
            Assert.DoesNotContain("'" + (DateTime.Today - new DateTime(2000, 1, 1)).Days + "'", page.Html);
            OrderCancelRestore(page, 2, "Moje objednávky", false);
        }

        [Fact]
        public void KioskCardSignsInOrdersAndSignsOut()
        {
            // Card 3 belongs to zamestnanec3. Swiping the same card again signs out and clears the
            // name.
            var page = Swipe(new Browser().Get("LocalOrders.aspx"), "3");
            Assert.Contains("Prihlásený: zamestnanec3 zamestnanec3", page.Text);
            OrderCancelRestore(page, 1, "Jedálny lístok", true);
            Swipe(page, "3");
            Assert.Contains("Priložte kartu k čítačke.", page.Text);
            Assert.DoesNotContain("zamestnanec3", page.Text);
        }

        [Fact]
        public void KitchenShowsTodaysOrdersOfACardAndProcessesOne()
        {
            // Tries cards 4, 5 and 6 in turn and processes one order for the first card that still
            // has an active order today, so when earlier runs have used up one card's orders, the
            // test moves on to the next.
            foreach (string card in new[] { "4", "5", "6" })
            {
                var page = Swipe(new Browser().Get("Chef.aspx"), card);
                string user = "zamestnanec" + card + " zamestnanec" + card;
                Assert.Contains("Zamestnanec: " + user, page.Text);
                Func<string, int> count = state => Regex.Matches(page.Text, state).Count;
                int active = count("Aktívna"), processed = count("Spracovaná");
                if (active > 0)
                {
                    // The summary shows the user's name followed by the number of active orders.
                    Assert.Contains(user + " " + active + " ", page.Text);
                    page.Click("Vydať");
                    Assert.Equal(active - 1, count("Aktívna"));
                    Assert.Equal(processed + 1, count("Spracovaná"));
                    Assert.Contains("Priložte kartu k čítačke.", page.Click("Odhlásiť").Text);
                    return;
                }
            }
            // Reached only when none of the three cards has an active order left for today.
            Assert.True(false, "No active order of today left for cards 4, 5 and 6");
        }

        [Fact]
        public void HistoryShowsTheOrdersBetweenTwoDates()
        {
            var page = SignIn("zamestnanec2").Get("History.aspx").Set("DatePickerFrom", Day(1), "DatePickerTo", Day(2)).Click("Zobraziť");
            // Exactly the two chosen days must appear among the dates on the page. Both lists are
            // sorted the same way, so only their contents matter.
            Assert.Equal(new[] { Day(1), Day(2) }.OrderBy(d => d),
                Regex.Matches(page.Text, @"\d+\.\d+\.\d{4}").Cast<Match>().Select(m => m.Value).Distinct().OrderBy(d => d));
            Assert.Contains("Aktívna", page.Text);
        }

        [Fact]
        public void StatisticsCountsPerEmployeeAndShowsTheirOrders()
        {
            var page = SignIn("administrator").Get("Statistics.aspx").Set("DatePickerFrom", Day(0), "DatePickerTo", Day(2)).Click("Zobraziť");
            const string user = "zamestnanec5 zamestnanec5";
            // The summary row holds the order count and the total price with a comma. The detail
            // view must list that many orders, and their prices must add up to that total.
            Match summary = Regex.Match(Browser.Flatten(page.Row(user)), user + @" (\d+) (\d+,\d\d)");
            Assert.True(summary.Success, page.Text);

            var orders = Regex.Matches(page.Click(user).Text, @"\d+\.\d+\.\d{4} .*? (\d+,\d\d) (?:Aktívna|Spracovaná)").Cast<Match>().ToList();
            Assert.Equal(int.Parse(summary.Groups[1].Value), orders.Count);
            Assert.Equal(decimal.Parse(summary.Groups[2].Value, Sk), orders.Sum(o => decimal.Parse(o.Groups[1].Value, Sk)));
            Assert.DoesNotContain("Počet objednávok", page.Text);

            // Going back shows the summary again, with the same row as before.
            Assert.Contains("Počet objednávok", page.Click("Späť").Text);
            Assert.Contains(summary.Value, page.Text);
        }
    }
}
