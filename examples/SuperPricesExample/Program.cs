using System;
using System.Collections;
using System.Data;
using SuperPricesDll;

// SuperPrices example: imports a category of products from the price site into the database, prints each
// product with its three prices and sale, then finds the cheapest store for a shopping-list row.
// Needs the MariaDB of stubs/SqlServer/sqlserver.sh and the price site (stubs/PriceSite) reached through http_proxy.
// Usage: SuperPricesExample.exe [server (127.0.0.1,33061)] [category (7)]
class Program
{
	static int Main(string[] args)
	{
		string server = args.Length > 0 ? args[0] : "127.0.0.1,33061";
		int category = args.Length > 1 ? int.Parse(args[1]) : 7;
		LSQLAdapter adapter = new LSQLAdapter(server, "SuperPrices");
		SuperPricesDB db = new SuperPricesDB(adapter);

		adapter.RunCommand("INSERT IGNORE INTO Categories VALUES(1,'" + adapter.Encode("מזון") + "')");
		adapter.RunCommand("INSERT IGNORE INTO SubCategories VALUES(" + category + ",'" + adapter.Encode("קטגוריה " + category) + "',1)");
		ArrayList tables = new ArrayList { "Products", "SubCategories", "Categories" };
		adapter.CreateDataSet(tables);

		int added = 0;
		db.ProductAdded += () => added++;
		db.GetAllProducts(category, SuperPricesDB.SUPER_MEGA);
		Console.WriteLine(added + " new products in category " + category);

		adapter.CreateDataSet(tables);
		DataRow[] products = adapter.DataBase.Tables["Products"].Select("SubCategoryID=" + category);
		foreach (DataRow p in db.GetPriceSortedProductsList(products))
			Console.WriteLine("{0} [{1}] ({2}): מגה {3}, שופרסל {4}, רמי לוי {5} {6}", adapter.Decode((string)p["Name"]), p["ID"],
				db.GetProductUnits((int)p["ID"]), p["PriceMega"], p["PriceSupersal"], p["PriceRamiLevy"], db.GetSaleToolTip(p));
		if (products.Length == 0) return 1;

		DataTable chosen = db.CreateChosenTable();
		DataRow row = chosen.NewRow();
		row["Product"] = adapter.Decode((string)products[0]["Name"]);
		row["Quantity"] = 3f;
		float mega, supersal, levy;
		db.UpdateRowWithBestPrice(row, products[0], out mega, out supersal, out levy, true, true, true);
		chosen.Rows.Add(row);
		Console.WriteLine("3 x {0}: cheapest {1} at {2} (מגה {3}, שופרסל {4}, רמי לוי {5} a unit)", row["Product"], row["Cheapest"], row["CheapestSupermarket"], mega, supersal, levy);
		return 0;
	}
}
