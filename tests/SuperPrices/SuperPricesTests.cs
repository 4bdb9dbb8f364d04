/*
 * Integration tests for the price database library and its SQL adapter, run against a live SQL
 * server and an in-process price site reached through the default web proxy. One shared fixture
 * builds the site from a three-line catalogue, resets the category and product tables, and imports
 * every product once. Each test class instance opens its own adapter and loads the three tables
 * into its data set. The tests share that one database, so any test that changes a row must
 * restore it or leave it where other tests don't look.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using PriceSite;
using SuperPricesDll;
using Xunit;

namespace Tests.SuperPrices
{
	// The MariaDB of stubs/SqlServer/sqlserver.sh (SUPERPRICES_SQL, default 127.0.0.1,33061) and the price site
	// stand-in, started here on a free port and reached as the HTTP proxy.
	public class SuperPricesFixture : IDisposable
	{
		public readonly string Server = Environment.GetEnvironmentVariable("SUPERPRICES_SQL") ?? "127.0.0.1,33061";
		public readonly PriceSiteServer Site;
		public int Added;

		public SuperPricesFixture()
		{
			// Each catalogue line has ten tab-separated fields: model, name, subcategory, units,
			// then a price and sale text for each of three stores in turn. The tests read store
			// index 0 as PriceMega, 1 as PriceSupersal and 2 as PriceRamiLevy. A zero price means
			// the store has none.
			string catalogue = Path.GetTempFileName();
			File.WriteAllLines(catalogue, new[] {
				"2001\tחלב 3%\t50\tיח'\t6.9\t\t6.5\tקנה 3 ב- 18\t5.9\t",
				"2002\tגבינה לבנה\t50\tיח'\t5.2\t\t0\t\t4.8\t",
				"2003\tעגבניות\t60\tקג\t7.9\tקנה 2 ב- 12\t8.5\t\t6.9\t" }, System.Text.Encoding.UTF8);
			Site = new PriceSiteServer(catalogue);
			// Passing 0 lets the site pick a free port, which Start returns. The proxy then sends
			// the library's web requests to this site.
			int port = Site.Start(0);
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
			LSQLAdapter a = new LSQLAdapter(Server, "SuperPrices");
			// Rows are deleted before the rows they point at: products before subcategories, and
			// subcategories before categories.
			a.RunCommand("DELETE FROM Products");
			a.RunCommand("DELETE FROM SubCategories");
			a.RunCommand("DELETE FROM Categories");
			a.RunCommand("INSERT INTO Categories VALUES(5,'" + a.Encode("מזון") + "')");
			a.RunCommand("INSERT INTO SubCategories VALUES(50,'" + a.Encode("מוצרי חלב") + "',5)");
			a.RunCommand("INSERT INTO SubCategories VALUES(60,'" + a.Encode("ירקות") + "',5)");
			a.CreateDataSet(new ArrayList { "Products" });
			SuperPricesDB db = new SuperPricesDB(a);
			// The fixture is built once per collection, so Added counts the three catalogue
			// products imported by the two calls below.
			db.ProductAdded += () => Added++;
			db.GetAllProducts(50, SuperPricesDB.SUPER_MEGA);
			db.GetAllProducts(60, SuperPricesDB.SUPER_MEGA);
		}

		public void Dispose() { Site.Stop(); }
	}

	[CollectionDefinition("SuperPrices")]
	public class SuperPricesCollection : ICollectionFixture<SuperPricesFixture> {}

	[Collection("SuperPrices")]
	public class SuperPricesTests
	{
		static readonly ArrayList Tables = new ArrayList { "Products", "SubCategories", "Categories" };
		readonly SuperPricesFixture fixture;
		readonly LSQLAdapter adapter;
		readonly SuperPricesDB db;

		public SuperPricesTests(SuperPricesFixture f)
		{
			fixture = f;
			adapter = new LSQLAdapter(f.Server, "SuperPrices");
			db = new SuperPricesDB(adapter);
			// Loads the three tables into adapter.DataBase, which later tests query in memory with
			// Select.
			adapter.CreateDataSet(Tables);
		}

		[Fact]
		public void EncodeAndDecodeHebrew()
		{
			string encoded = adapter.Encode("שלום, world");
			// Only the encoded prefix for this input is pinned. The round trip must give back the
			// mixed-script text unchanged.
			Assert.StartsWith("<-233-><-5->", encoded);
			Assert.Equal("שלום, world", adapter.Decode(encoded));
		}

		[Fact]
		public void CommandsAndTablesWithFilterAndSort()
		{
			// RunCommand returns the affected row count as text. A failing command returns the
			// error text instead of throwing, while CreateDataSet below throws.
			Assert.Equal("1", adapter.RunCommand("UPDATE Products SET ImageURL='x' WHERE ID=2002"));
			Assert.Contains("Exception", adapter.RunCommand("UPDATE NoSuchTable SET a=1"));
			DataSet ds = adapter.GetSQLTable("Products", "SubCategoryID=50", "ID DESC", false);
			DataTable t = ds.Tables["Products"];
			Assert.Equal(2, t.Rows.Count);
			Assert.Equal(2002, (int)t.Rows[0]["ID"]);
			Assert.Equal("x", (string)t.Rows[0]["ImageURL"]);
			// Single-precision price columns come back as float, so the casts used elsewhere
			// depend on this.
			Assert.IsType<float>(t.Rows[0]["PriceMega"]);
			Assert.Contains("nosuchtable", Assert.ThrowsAny<Exception>(() => adapter.CreateDataSet(new ArrayList { "NoSuchTable" })).Message.ToLower());

			LSQLAdapter withPassword = new LSQLAdapter(fixture.Server, "SuperPrices", "superprices", "superprices");
			Assert.Equal(3, withPassword.GetSQLTable("Products", "", "", false).Tables[0].Rows.Count);
		}

		[Fact]
		public void CatalogueLookUpsOverTheCache()
		{
			string milk = adapter.Encode("חלב 3%");
			Assert.Equal(2001, db.GetProductID(milk));
			Assert.Equal("חלב 3%", adapter.Decode(db.GetProductFromID(2001)));
			// The stored unit abbreviation of 2001 comes back in its full form, while the unit of
			// 2003 comes back as stored.
			Assert.Equal("יחידה", db.GetProductUnits(2001));
			Assert.Equal("קג", db.GetProductUnits(2003));
			Assert.Equal("מוצרי חלב", db.GetProductSubcategory(2002));
			Assert.Equal("מזון", db.GetSubCategoryCategory(60));
			Assert.Equal(60, db.GetSubCategoryID(adapter.Encode("ירקות")));
			// The highest of 7.9, 8.5 and 6.9 is 8.5.
			Assert.Equal(8.5f, db.GetHighestPrice(2003));
			Assert.Equal(5.2f, (float)db.GetProductRow(2002)["PriceMega"]);
			// Only 2001 (6.5) and 2003 (8.5) have a nonzero second-store price. 2002 has 0.
			Assert.Equal(2, adapter.GetSQLTable("Products", "PriceSupersal > 0", "ID", true).Tables["Products"].Rows.Count);
		}

		[Fact]
		public void StoredProceduresWithInputAndOutput()
		{
			adapter.RunCommand("DROP PROCEDURE IF EXISTS CheaperThan");
			adapter.RunCommand("CREATE PROCEDURE CheaperThan(IN limitPrice FLOAT) SELECT ID, PriceMega FROM Products WHERE PriceMega < limitPrice ORDER BY ID");
			adapter.RunCommand("DROP PROCEDURE IF EXISTS CountInSub");
			adapter.RunCommand("CREATE PROCEDURE CountInSub(IN sub INT, OUT total INT) SELECT COUNT(*) INTO total FROM Products WHERE SubCategoryID = sub");
			Parameters p = new Parameters();
			p.AddParameter("limitPrice", 7.0f, SqlDbType.Float, false);
			DataTable t = adapter.GetProcedureSelect("CheaperThan", p);
			// With a limit of 7.0, 2001 (6.9) and 2002 (5.2) are returned in ID order. 2003 (7.9)
			// is not.
			Assert.Equal(2, t.Rows.Count);
			Assert.Equal(2001, Convert.ToInt32(t.Rows[0]["ID"]));
			Assert.Equal(5.2f, Convert.ToSingle(t.Rows[1]["PriceMega"]));

			Parameters q = new Parameters();
			q.AddParameter("sub", 50, SqlDbType.Int, false);
			q.AddParameter("total", 0, SqlDbType.Int, true);
			adapter.GetProcedureOutput("CountInSub", q);
			// Values keeps the order in which parameters were added, so index 1 is the output
			// parameter, filled after the call.
			Assert.Equal(2, Convert.ToInt32(q.Values[1]));
		}

		[Fact]
		public void ProductsAreImportedFromThePriceSite()
		{
			Assert.Equal(3, fixture.Added);
			DataRow[] rows = adapter.DataBase.Tables["Products"].Select("", "ID");
			Assert.Equal(3, rows.Length);
			Assert.Equal(adapter.Encode("עגבניות"), (string)rows[2]["Name"]);
			Assert.Equal(60, (int)rows[2]["SubCategoryID"]);
			Assert.Equal(adapter.Encode("קג"), (string)rows[2]["Units"]);
			Assert.Equal(6.5f, (float)rows[0]["PriceSupersal"]);
			Assert.Equal(0f, (float)rows[1]["PriceSupersal"]);
			Assert.Equal("קנה 3 ב- 18", adapter.Decode((string)rows[0]["SaleSupersal"]));
			Assert.Equal("", (string)rows[0]["SaleMega"]);
			Assert.Equal("http://market.zap.co.il/images/2003.jpg", (string)rows[2]["ImageURL"]);
			// A second import of subcategory 50 must leave the table at three rows, not add
			// duplicates.
			db.GetAllProducts(50, SuperPricesDB.SUPER_MEGA);
			Assert.Equal(3, adapter.GetSQLTable("Products", "", "", false).Tables[0].Rows.Count);
		}

		[Fact]
		public void PricesAndSalesAreReadAgain()
		{
			// Changing the site's in-memory catalogue lets GetProductPrices pick up the new
			// third-store price and sale text.
			Product tomato = fixture.Site.Catalogue.Find(p => p.Model == 2003);
			float old = tomato.Prices[2];
			tomato.Prices[2] = 6.4f;
			tomato.Sales[2] = "קנה 5 ב- 30";
			try
			{
				db.GetProductPrices(2003);
				DataRow r = adapter.GetSQLTable("Products", "ID=2003", "", false).Tables[0].Rows[0];
				Assert.Equal(6.4f, (float)r["PriceRamiLevy"]);
				Assert.Equal("קנה 5 ב- 30", adapter.Decode((string)r["SaleRamiLevy"]));
				db.GetProductPrices(9999); // not on the site: nothing written, nothing thrown
			}
			finally
			{
				tomato.Prices[2] = old;
				tomato.Sales[2] = "";
				db.GetProductPrices(2003);
			}
		}

		[Fact]
		public void BestPriceWithASale()
		{
			DataTable chosen = db.CreateChosenTable();
			Assert.Equal("כמות", chosen.Columns["Quantity"].Caption);
			DataRow row = chosen.NewRow();
			// Quantity 3 with the second-store sale of 3 for 18 gives 18/3 = 6, under its unit
			// price of 6.5. The third-store price of 5.9 is still the cheapest.
			row["Quantity"] = 3f;
			float mega, supersal, levy;
			db.UpdateRowWithBestPrice(row, db.GetProductRow(2001), out mega, out supersal, out levy, true, true, true);
			Assert.Equal(6.9f, mega);
			Assert.Equal(6f, supersal);
			Assert.Equal(5.9f, levy);
			Assert.Equal(5.9f, (float)row["Cheapest"]);
			Assert.Equal("רמי לוי", row["CheapestSupermarket"]);

			// With the third store off, 4 units are one sale bundle plus one unit: (18 + 6.5) / 4
			// = 6.125. This beats 6.9 at the first store.
			row["Quantity"] = 4f;
			db.UpdateRowWithBestPrice(row, db.GetProductRow(2001), out mega, out supersal, out levy, true, true, false);
			Assert.Equal((18 + 6.5f) / 4, supersal);
			Assert.Equal("שופרסל", row["CheapestSupermarket"]);
			Assert.Equal("<מבצע  שופרסל:קנה 3 ב- 18>", db.GetSaleToolTip(db.GetProductRow(2001)));
			Assert.Equal("", db.GetSaleToolTip(db.GetProductRow(2002)));
		}

		[Fact]
		public void ProductsSortedByAveragePrice()
		{
			DataRow[] rows = adapter.DataBase.Tables["Products"].Select("", "ID");
			// Zero prices are left out of the average: 2002 averages (5.2 + 4.8) / 2 = 5.0. 2001
			// averages about 6.43 and 2003 about 7.77, which gives the sorted order below.
			Assert.Equal(5.0f, db.CalcAveragePrice(rows[1]), 4);
			DataRow[] sorted = db.GetPriceSortedProductsList(rows);
			Assert.Equal(new[] { 2002, 2001, 2003 }, Array.ConvertAll(sorted, r => (int)r["ID"]));
			Assert.Equal("5.2,4.8", db.CreatePriceString(5.2f, 0, 4.8f));
		}

		[Fact]
		public void StoreAndSaleFilterInAQuery()
		{
			// This flag set yields only a condition on the second-store price with a leading AND,
			// so it is appended to a condition that is already there. Under subcategory 50 only
			// 2001 passes.
			string filter = db.AddToCommandSuperFilter(true, false, false, true, false, true);
			Assert.Equal(" AND (  PriceSupersal<>0)", filter);
			DataTable t = adapter.GetSQLTable("Products", "SubCategoryID=50" + filter, "ID", false).Tables[0];
			Assert.Single(t.Rows);
			// This result is used as the whole condition, so it must not start with AND. 2001 and
			// 2003 are the only catalogue products with sale text.
			string sales = db.AddToCommandSuperFilter(false, true, true, true, true, true);
			t = adapter.GetSQLTable("Products", sales, "ID", false).Tables[0];
			Assert.Equal(new[] { 2001, 2003 }, new[] { (int)t.Rows[0]["ID"], (int)t.Rows[1]["ID"] });
			t = adapter.GetSQLTable("Products", "ID>0" + db.AddToCommandSuperFilter(false, false, true, true, true, false), "", false).Tables[0];
			Assert.Equal(2, t.Rows.Count);
			t = adapter.GetSQLTable("Products", db.AddToCommandSuperFilter(false, true, true, true, true, false), "ID", false).Tables[0];
			Assert.Equal(new[] { 2001, 2003 }, new[] { (int)t.Rows[0]["ID"], (int)t.Rows[1]["ID"] });
		}

		[Fact]
		public void StoreAndTextHelpers()
		{
			Assert.True(db.IsMega("סופר מגה בעיר"));
			Assert.True(db.IsSupersal("שופרסל דיל"));
			Assert.True(db.IsRamiLevy("רמי לוי שיווק"));
			Assert.False(db.IsMega("ויקטורי"));
			Assert.Equal(SuperPricesDB.SUPER_RAMI_LEVY, db.GetSupermarketIndex("רמי לוי"));
			Assert.Equal(-1, db.GetSupermarketIndex("ויקטורי"));
			// A trailing direction mark is stripped before parsing. Text that doesn't parse gives
			// -1.
			Assert.Equal(12.5f, db.GetPrice("12.5&lrm;"));
			Assert.Equal(-1, db.GetPrice("not a price"));
			int times;
			float price;
			// Sale texts without the buy-count-for-price number pattern are rejected.
			Assert.False(db.TranslateSaleString("מבצע מיוחד", out times, out price));
			Assert.False(db.TranslateSaleString("מבצע", out times, out price));
			Assert.False(db.TranslateSaleString("קנה שלושה ב- 18", out times, out price));
			string tagged = db.AddPriceToProduct(db.AddIDToProduct("חלב", 7), "5.9");
			// The ID is added in square brackets and the price in angle brackets. Removing the
			// price keeps the ID tag.
			Assert.Equal("חלב[7]<5.9>", tagged);
			Assert.Equal(7, db.GetIDFromProduct(tagged));
			Assert.Equal("חלב[7]", db.RemovePriceFromProduct(tagged));

			SuperPricesDll.StringParser parser = new SuperPricesDll.StringParser();
			Assert.Equal("http://finance.yahoo.com/q/ks?s=IBM+Key+Statistics", parser.GetAddress("IBM"));
			Assert.Equal(-1, parser.ParseForWordEnd("zz", "abc", 0));
			string file = Path.GetTempFileName();
			// Save methods return an empty string on success.
			Assert.Equal("", parser.SaveTextFile(file, "שורה"));
			Assert.Equal("שורה", parser.OpenTextFile(file));
			byte[] data = new byte[120];
			for (int i = 0; i < data.Length; i++) data[i] = (byte)i;
			Assert.Equal("", parser.SaveBinaryFile(file, data));
			Assert.Equal(data, parser.OpenBinaryFile(file));
			File.Delete(file);
			// The proxy sends this request to the local site, which has no such page, so the
			// result is empty.
			Assert.Equal("", parser.OpenWepPage("http://market.zap.co.il/nothing.aspx"));
		}
	}
}
