/*
 * Keeps a product price database for three supermarkets and turns it into comparisons and filters
 * for display. The scraping methods fetch pages through Parser, cut out names, units, per-store
 * prices and sale texts by the HTML markers around them, and write them to the Products table
 * through Adapter. GetAllProducts inserts products not yet stored and then calls GetProductPrices,
 * which hands the same downloaded page on to UpdateSalesForProduct. The lookup helpers read single
 * rows by ID or name and decode stored text with Adapter.Decode. The remaining methods derive
 * averages, cheapest-store choices, SQL filter fragments and display strings from those rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using DataViewer ;

namespace SuperPricesDll
{
    /// <summary>
    /// Adapter is the only path to the database, and Parser is the only path to web pages. No other
    /// state is kept between calls, so the methods can be called in any order once the constructor
    /// has set Adapter.
    /// </summary>
    public class SuperPricesDB
    {
        /// <summary>
        /// Store indexes returned by GetSupermarketIndex and compared against in
        /// UpdateSalesForProduct. The value -1 there means no store matched.
        /// </summary>
        public const int SUPER_MEGA = 1;
        public const int SUPER_SUPERSAL = 2;
        public const int SUPER_RAMI_LEVY = 3;
        
        public LSQLAdapter Adapter;
        public StringParser Parser = new StringParser();
        public SuperPricesDB(LSQLAdapter adap)
        {
            Adapter = adap;
        }
        /// <summary>
        /// Reports whether the text contains this store's name. GetProductPrices applies it to each
        /// site image tag to decide which price belongs to this store. IsSupersal and IsRamiLevy
        /// follow the same pattern, so one tag can match more than one store.
        /// </summary>
        public bool IsMega(string st)
        {
            if (st.IndexOf("מגה") != -1)
                return true;
            return false;
        }
        /// <summary>
        /// Takes two lookups: the product row gives SubCategoryID, and that subcategory row gives
        /// the decoded Name. A missing row at either step makes rows[0] throw instead of returning
        /// a default.
        /// </summary>
        public string GetProductSubcategory(int product)
        {
            DataSet dt = Adapter.GetSQLTable("Products", "ID=" + product, "", true);
            DataRow[] rows = dt.Tables["Products"].Select();
            int ID = (int)rows[0]["SubCategoryID"];
            DataSet dt1 = Adapter.GetSQLTable("SubCategories", "ID=" + ID, "", true);
            DataRow[] rows1 = dt1.Tables["SubCategories"].Select();
            return Adapter.Decode((string)rows1[0]["Name"]);
        }
        /// <summary>
        /// Same two-step lookup as GetProductSubcategory, going one level up from a subcategory to
        /// its category name.
        /// </summary>
        public string GetSubCategoryCategory(int id)
        {
            DataSet dt = Adapter.GetSQLTable("SubCategories", "id=" + id, "", true);
            DataRow[] rows = dt.Tables["SubCategories"].Select();
            int ID = (int)rows[0]["CategoryID"];
            DataSet dt1 = Adapter.GetSQLTable("Categories", "ID=" + ID, "", true);
            DataRow[] rows1 = dt1.Tables["Categories"].Select();
            return Adapter.Decode((string)rows1[0]["Name"]);
        }
        public int GetProductID(string product)
        {
            // Single quotes are doubled so the name can sit inside the SQL string literal. A null
            // name concatenates as empty, so it searches for Name=''.
            DataSet dt = Adapter.GetSQLTable("Products", "Name='" + (product == null ? product : product.Replace("'", "''")) + "'","",true);
            DataRow[] rows = dt.Tables["Products"].Select();
            int id = (int)rows[0]["ID"];
            return id;
        }
        /// <summary>
        /// Returns the stored Name as it is, without Adapter.Decode, unlike the subcategory and
        /// unit getters.
        /// </summary>
        public string GetProductFromID(int ID)
        {
            DataSet dt = Adapter.GetSQLTable("Products", "ID=" + ID, "", true);
            DataRow[] rows = dt.Tables["Products"].Select();
            string name = (string)rows[0]["Name"];
            return name;
        }
        /// <summary>
        /// Joins the non-zero prices with commas, keeping the order of the three parameters. A zero
        /// price means the store has no price and is dropped. Example: (5.5, 0, 6) gives "5.5,6",
        /// and all zeros give "".
        /// </summary>
        public string CreatePriceString(float mega,float supersal,float levy)
        {
            string str="";
            ArrayList a = new ArrayList();
            if (mega != 0)
                a.Add(mega);
            if (supersal != 0)
                a.Add(supersal);
            if (levy != 0)
                a.Add(levy);
            // The loop is 1-based so that the last element, where i equals a.Count, gets no
            // trailing comma.
            for (int i = 1; i < a.Count + 1; i++)
            {
                str += a[i - 1];
                if (i != a.Count)
                    str += ",";
            }
            return str;
        }
        public string GetProductUnits(int product)
        {
            DataSet dt = Adapter.GetSQLTable("Products", "id=" + product, "", true);
            DataRow[] row = dt.Tables["Products"].Select();
            return Adapter.Decode((string)row[0]["Units"]);
        }
        /// <summary>
        /// Works out a per-unit effective price for each enabled store that has a non-zero price,
        /// taking any decoded sale into account. It then writes the lowest of these into
        /// row["Cheapest"] and the matching store label into row["CheapestSupermarket"]. The out
        /// values return each store's effective price, or 0 when that store was skipped. The row
        /// must carry a float Quantity, as tables from CreateChosenTable do.
        /// </summary>
        public void UpdateRowWithBestPrice(DataRow row, DataRow ProdRow, out float PriceMega, out float PriceSupersal, out float PriceRamiLevy, bool Mega, bool Supersal, bool RamiLevy)
        {
            ArrayList names = new ArrayList();
            ArrayList points = new ArrayList();
            float mega = 0;
            float supersal = 0;
            float levy = 0;

            // A store is included only when its flag is set and its list price is non-zero. Its
            // point index is points.Count + 1, so the names list and the points list stay in step.
            if ((float)ProdRow["PriceMega"] != 0 && Mega)
            {
                float Temp = (float)ProdRow["PriceMega"];
                if ((string)ProdRow["SaleMega"] != "")
                {
                    int times = 0;
                    float price = 0;
                    // A sale string that does not parse leaves Temp at the plain list price.
                    bool isSale = TranslateSaleString(Adapter.Decode((string)ProdRow["SaleMega"]), out times, out price);
                    if (isSale)
                    {
                        // The quantity is split into full sale bundles of times units charged at
                        // the bundle price, and the rest is charged at list price. Example:
                        // Quantity 5, bundle of 3 for 10, list price 4. Shares = 1, NewPrice = 10
                        // + 2*4 = 18, so Temp = 3.6 per unit.
                        int Shares = (int)((float)row["Quantity"] / times);
                        float NewPrice = Shares * price + ((float)row["Quantity"] - Shares * times) * (float)ProdRow["PriceMega"];
                        Temp = NewPrice / (float)row["Quantity"];
                    }
                }
                names.Add("מגה");
                DataPoint p = new DataPoint(points.Count + 1, Temp);
                points.Add(p);
                mega = Temp;
            }
            // Same computation as the first store, applied to the PriceSupersal and SaleSupersal
            // columns.
            if ((float)ProdRow["PriceSupersal"] != 0 && Supersal)
            {
                float Temp = (float)ProdRow["PriceSupersal"];
                if ((string)ProdRow["SaleSupersal"] != "")
                {
                    int times = 0;
                    float price = 0;
                    bool isSale = TranslateSaleString(Adapter.Decode((string)ProdRow["SaleSupersal"]), out times, out price);
                    if (isSale)
                    {
                        int Shares = (int)((float)row["Quantity"] / times);
                        float NewPrice = Shares * price + ((float)row["Quantity"] - Shares * times) * (float)ProdRow["PriceSupersal"];
                        Temp = NewPrice / (float)row["Quantity"];
                    }
                }
                names.Add("שופרסל");
                DataPoint p = new DataPoint(points.Count + 1, Temp);
                points.Add(p);
                supersal = Temp;
            }
            // Same computation again, applied to the PriceRamiLevy and SaleRamiLevy columns.
            if ((float)ProdRow["PriceRamiLevy"] != 0&&RamiLevy)
            {
                float Temp = (float)ProdRow["PriceRamiLevy"];
                if ((string)ProdRow["SaleRamiLevy"] != "")
                {
                    int times = 0;
                    float price = 0;
                    bool isSale = TranslateSaleString(Adapter.Decode((string)ProdRow["SaleRamiLevy"]), out times, out price);
                    if (isSale)
                    {
                        int Shares = (int)((float)row["Quantity"] / times);
                        float NewPrice = Shares * price + ((float)row["Quantity"] - Shares * times) * (float)ProdRow["PriceRamiLevy"];
                        Temp = NewPrice / (float)row["Quantity"];

                    }
                }
                names.Add("רמי לוי");
                DataPoint p = new DataPoint(points.Count + 1, Temp);
                points.Add(p);
                levy = Temp;
            }           
            // Because names and points were filled together, the index from ds.Smallest() selects
            // the label of the store with the smallest effective price.
            DataSeries ds = new DataSeries((DataPoint[])points.ToArray(typeof(DataPoint)));
            row["Cheapest"] = ds.SmallestValue();
            row["CheapestSupermarket"] = (string)names[ds.Smallest()];
            PriceMega = mega;
            PriceSupersal = supersal;
            PriceRamiLevy = levy;
        }
        /// <summary>
        /// Splits the sale text on spaces and hyphens. It reads the bundle count from the second
        /// token and the bundle price from the last token. Fewer than three tokens, or either value
        /// failing to parse, returns false with both outs at 0. Example: tokens "A 3 B 10" give
        /// Times 3 and Price 10.
        /// </summary>
        public bool TranslateSaleString(string str, out int Times, out float Price)
        {
            char[] Delimiters = { ' ', '-' };
            string[] secs = str.Split(Delimiters, StringSplitOptions.RemoveEmptyEntries);
            Times = 0;
            Price = 0;
            if (secs.Length <= 2)
                return false;
            if (!int.TryParse(secs[1], out Times) || !float.TryParse(secs[secs.Length-1], out Price))
                return false;
            return true;
        }
        /// <summary>
        /// Builds the empty table of chosen products. Column names are used in code, and Hebrew
        /// captions serve as display headers. Quantity and Cheapest are floats because
        /// UpdateRowWithBestPrice reads and writes them as float. The three price columns are
        /// strings.
        /// </summary>
        public DataTable  CreateChosenTable()
        {
	      DataTable dt = new DataTable();
            dt.Columns.Add("Cat",typeof(string));
            dt.Columns[0].Caption = "מקט";
            dt.Columns.Add("Category",typeof(string));
            dt.Columns[1].Caption = "קטגוריה";
            dt.Columns.Add("SubCategory",typeof(string));
            dt.Columns[2].Caption = " קטגוריית משנה";
            dt.Columns.Add("Product",typeof(string));
            dt.Columns[3].Caption = "מוצר";
            dt.Columns.Add("Units",typeof(string));
            dt.Columns[4].Caption = "יחידות";
            dt.Columns.Add("Quantity",typeof(float));
            dt.Columns[5].Caption = "כמות";
            dt.Columns.Add("PriceMega",typeof(string));
            dt.Columns[6].Caption = "מחיר מגה";
            dt.Columns.Add("PriceSupersal",typeof(string));
            dt.Columns[7].Caption = "מחיר שופרסל";
            dt.Columns.Add("PriceRamiLevy",typeof(string));
            dt.Columns[8].Caption = "מחיר רמי לוי";
            dt.Columns.Add("Cheapest",typeof(float));
            dt.Columns[9].Caption = "המחיר הזול";
            dt.Columns.Add("CheapestSupermarket",typeof(string));
            dt.Columns[10].Caption = "הסופר הזול";
            return dt;
        } 
        /// <summary>
        /// Returns the raw Products row. It throws if no product has that id.
        /// </summary>
        public DataRow GetProductRow(int Product)
        {
            DataSet ds = Adapter.GetSQLTable("Products","id="+Product,"",true);
            DataRow[] r = ds.Tables["Products"].Select();
            return r[0];

        }
        /// <summary>
        /// Builds a SQL fragment that starts with " AND" and restricts products by the selected
        /// stores. Sale=true requires non-zero prices, ORed across the selected stores when OR is
        /// set and ANDed when it is not. Sale=false with OR requires any non-empty sale text.
        /// Sale=false without OR requires all selected prices to be non-zero and at least one sale.
        /// With no store selected the result is "".
        /// </summary>
        public string AddToCommandSuperFilter(bool Sale, bool NoEnd,bool Mega,bool Supersal,bool RamiLevy,bool OR)
        {
 
           string CommandAdd="";
            // Each branch enumerates the seven non-empty combinations of the three store flags, so
            // exactly one line matches whenever at least one store is selected.
            if (Sale&&OR)
            {
                if (Mega && Supersal && RamiLevy)
                    CommandAdd += " AND ( PriceMega<> 0 or PriceSupersal<> 0 or PriceRamiLevy<> 0)";
                else if (Mega && Supersal && !RamiLevy)
                    CommandAdd += " AND ( PriceMega<> 0 or PriceSupersal<> 0)";
                else if (Mega && !Supersal && RamiLevy)
                    CommandAdd += " AND ( PriceMega<> 0  or PriceRamiLevy<> 0)";
                else if (!Mega && Supersal && RamiLevy)
                    CommandAdd += " AND ( PriceSupersal<> 0  or PriceRamiLevy<>0)";
                else if (!Mega && !Supersal && RamiLevy)
                    CommandAdd += " AND (  PriceRamiLevy<>0)";
                else if (!Mega && Supersal && !RamiLevy)
                    CommandAdd += " AND (  PriceSupersal<>0)";
                else if (Mega && !Supersal && !RamiLevy)
                    CommandAdd += " AND (  PriceMega<>0)";
             
            }
            else if (Sale&&!OR)
            {
                if (Mega && Supersal && RamiLevy)
                    CommandAdd += " AND ( PriceMega<> 0 and PriceSupersal<> 0 and PriceRamiLevy<> 0)";
                else if (Mega && Supersal && !RamiLevy)
                    CommandAdd += " AND ( PriceMega<> 0 and PriceSupersal<> 0)";
                else if (Mega && !Supersal && RamiLevy)
                    CommandAdd += " AND ( PriceMega<> 0  and PriceRamiLevy<> 0)";
                else if (!Mega && Supersal && RamiLevy)
                    CommandAdd += " AND ( PriceSupersal<> 0  and PriceRamiLevy<>0)";
                else if (!Mega && !Supersal && RamiLevy)
                    CommandAdd += " AND (  PriceRamiLevy<>0)";
                else if (!Mega && Supersal && !RamiLevy)
                    CommandAdd += " AND (  PriceSupersal<>0)";
                else if (Mega && !Supersal && !RamiLevy)
                    CommandAdd += " AND (  PriceMega<>0)";
            }
            else if (!Sale&&OR)
            {
                if (Mega && Supersal && RamiLevy)
                    CommandAdd += " AND ( SaleMega<> '' or SaleSupersal<> '' or SaleRamiLevy<> '')";
                else if (Mega && Supersal && !RamiLevy)
                    CommandAdd += " AND ( SaleMega<> '' or SaleSupersal<> '')";
                else if (Mega && !Supersal && RamiLevy)
                    CommandAdd += " AND ( SaleMega<> ''  or SaleRamiLevy<> '')";
                else if (!Mega && Supersal && RamiLevy)
                    CommandAdd += " AND ( SaleSupersal<>''  or SaleRamiLevy<>'')";
                else if (!Mega && !Supersal && RamiLevy)
                    CommandAdd += " AND (  SaleRamiLevy<>'')";
                else if (!Mega && Supersal && !RamiLevy)
                    CommandAdd += " AND (  SaleSupersal<>'')";
                else if (Mega && !Supersal && !RamiLevy)
                    CommandAdd += " AND (  SaleMega<>'')";
            }
            else
            {
                if (Mega && Supersal && RamiLevy)
                    CommandAdd += " AND ( PriceMega<> 0 and PriceSupersal<> 0 and PriceRamiLevy<> 0 AND (SaleMega<> '' or SaleSupersal<> '' or SaleRamiLevy<> '' ) )";
                else if (Mega && Supersal && !RamiLevy)
                    CommandAdd += " AND ( PriceMega<> 0 and PriceSupersal<> 0 AND ( SaleMega<> '' or SaleSupersal<> ''))";
                else if (Mega && !Supersal && RamiLevy)
                    CommandAdd += " AND ( PriceMega<> 0  and PriceRamiLevy<> 0 AND ( SaleMega<> ''  or SaleRamiLevy<> ''))";
                else if (!Mega && Supersal && RamiLevy)
                    CommandAdd += " AND ( PriceSupersal<> 0  and PriceRamiLevy<>0  AND ( SaleSupersal<>''  or SaleRamiLevy<>''))";
                else if (!Mega && !Supersal && RamiLevy)
                    CommandAdd += " AND (  PriceRamiLevy<>0 AND (  SaleRamiLevy<>''))";
                else if (!Mega && Supersal && !RamiLevy)
                    CommandAdd += " AND (  PriceSupersal<>0 AND (  SaleSupersal<>''))";
                else if (Mega && !Supersal && !RamiLevy)
                    CommandAdd += " AND (  PriceMega<>0 AND (  SaleMega<>''))";
            }
              
            // NoEnd strips only the first, uppercase "AND", so the fragment can stand as a whole
            // condition. Example: " AND ( PriceMega<> 0 or PriceSupersal<> 0)" becomes "  (
            // PriceMega<> 0 or PriceSupersal<> 0)". Lowercase "and" and any later "AND" are left
            // untouched.
            if (NoEnd)
                CommandAdd = new System.Text.RegularExpressions.Regex("AND").Replace(CommandAdd, "", 1);
            return CommandAdd;

        }
        public bool IsSupersal(string st)
        {
            if (st.IndexOf("שופרסל") != -1)
                return true;
            return false;
        }
        public bool IsRamiLevy(string st)
        {
            if (st.IndexOf("רמי לוי") != -1)
                return true;
            return false;
        }

        /// <summary>
        /// Takes the text before the first "&amp;lrm" marker and parses it with the current
        /// culture. Any failure, including text with nothing but the marker, returns -1.
        /// GetProductPrices clamps that result to 0 with Math.Max.
        /// </summary>
        public float GetPrice(string txt)
        {
            string[] sep = { "&lrm" };
            string[] arr = txt.Split(sep,StringSplitOptions.RemoveEmptyEntries);
            try
            {
                return float.Parse(arr[0]);
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// Lists each store's decoded sale text after its label. The whole list is prefixed with a
        /// sale word and wrapped in angle brackets, matching the &lt;...&gt; suffix that
        /// RemovePriceFromProduct strips. Example: only the first store on sale gives "&lt;מבצע
        /// מגה:...&gt;". No sales gives "".
        /// </summary>
        public string GetSaleToolTip(DataRow row)
        {
            string txt = "";
            if ((string)row["SaleMega"] != "")
                txt = txt + " מגה:" + Adapter.Decode((string)row["SaleMega"]);
            if ((string)row["SaleSupersal"] != "")
                txt = txt + " שופרסל:" + Adapter.Decode((string)row["SaleSupersal"]);
            if ((string)row["SaleRamiLevy"] != "")
                txt = txt + " רמי לוי:" + Adapter.Decode((string)row["SaleRamiLevy"]);
            if (txt == "")
                return "";
            txt = "מבצע " + txt;
            txt = "<" + txt + ">";
            return txt;
        }
        /// <summary>
        /// Quotes are doubled as in GetProductID. It throws when no subcategory has that exact
        /// name.
        /// </summary>
        public int GetSubCategoryID(string Subcategory)
        {
            DataSet ds = Adapter.GetSQLTable("SubCategories", "Name='" + (Subcategory == null ? Subcategory : Subcategory.Replace("'", "''")) + "'", "",true);
            DataRow[] d = ds.Tables["SubCategories"].Select();
            return (int)d[0]["ID"];
        }
        /// <summary>
        /// Downloads the product page, retrying once when the result is empty and giving up
        /// silently after a second empty result. The sites and prices lists are matched by position
        /// inside the prices block. The method then issues five separate UPDATE commands for the
        /// three prices, the name and the image URL, and finally parses sales from the same page.
        /// </summary>
        public void GetProductPrices(int Product)
        {
            string address = "http://market.zap.co.il/productcard.aspx?modelid=" + Product;
            string doc = Parser.OpenWepPage(address);
            if (doc == "")
            {
                doc = Parser.OpenWepPage(address);
                if (doc == "")
                    return;
            }
            ArrayList tag = Parser.ReturnBetweenTags("<div class=\"prices\">", "<div class=\"bottom\">", doc);
            ArrayList sites = Parser.ReturnBetweenTags("<img id=\"img_SiteImage\"", "/>", (string)tag[0]);
            ArrayList prices = Parser.ReturnBetweenTags("<span class=\"sprice\">", "</span>", (string)tag[0]);
            ArrayList name = Parser.ReturnBetweenTags("<img id=\"uc_ProductDetails_img_ProdImage\" title=\"", "\" src=", doc);
            ArrayList img = Parser.ReturnBetweenTags("<img id=\"uc_ProductDetails_img_ProdImage\"", "style=", doc);
            string imgurl = "";
            ArrayList units = Parser.ReturnBetweenTags("<input id=\"txt_Amount", "=\"readonly\"", doc);
            // The image URL is whatever lies between src=" and alt= with all double quotes
            // removed. It stays "" when the product image tag is missing.
            if (img.Count > 0)
            {
                ArrayList url = Parser.ReturnBetweenTags("src=\"", "alt=", (string)img[0]);
                imgurl = ((string)url[0]).Replace("\"", "");
            }
            // The unit label has three outcomes. It defaults to the per-item label, switches to
            // the weight label when the amount value lacks the item marker, and becomes the third
            // label when no amount input exists at all.
            string unit = "יחידה";
            if (units.Count > 0)
            {
                ArrayList temp2 = Parser.ReturnBetweenTags("value=\"", "readonly", (string)units[0]);
                if (((string)temp2[0]).IndexOf("יח") == -1)
                {
                    unit = "קג";
                }
            }
            else
                unit = "ללא";
            float megap = 0, supersalp = 0, levyp = 0;
            // Stores not listed on the page keep price 0. If a store appears twice, the later
            // entry overwrites the earlier one. A failed price parse of -1 is clamped to 0.
            for (int i = 1; i < sites.Count + 1; i++)
            {
                if (IsMega((string)sites[i - 1]))
                {
                    megap = Math.Max(GetPrice((string)prices[i-1]), 0);
                }
                if (IsSupersal((string)sites[i-1]))
                {
                    supersalp = Math.Max(GetPrice((string)prices[i-1]), 0);
                }
                if (IsRamiLevy((string)sites[i-1]))
                {
                    levyp = Math.Max(GetPrice((string)prices[i-1]), 0);
                }
            }
            // Prices are formatted with float.ToString, which follows the current culture. The
            // name goes through Adapter.Encode, while the image URL only has its quotes doubled.
            string com="UPDATE PRODUCTS SET PRICEMEGA="+megap.ToString()+" WHERE ID="+Product;
            string com1 = "UPDATE PRODUCTS SET PRICESUPERSAL=" + supersalp.ToString() + " WHERE ID=" + Product;
            string com2 = "UPDATE PRODUCTS SET PRICERAMILEVY=" + levyp.ToString() + " WHERE ID=" + Product;
            string com3 = "UPDATE PRODUCTS SET NAME='" + Adapter.Encode((string)name[0]) + "' WHERE ID=" + Product;
            string com4 = "UPDATE PRODUCTS SET IMAGEURL='" + imgurl.Replace("'", "''") + "' WHERE ID=" + Product;
            Adapter.RunCommand(com);
            Adapter.RunCommand(com1);
            Adapter.RunCommand(com2);
            Adapter.RunCommand(com3);
            Adapter.RunCommand(com4);
            // UpdateSalesForProduct reads the product ID from the page's own model attribute, not
            // from the Product parameter.
            UpdateSalesForProduct(doc);
            
        }
        /// <summary>
        /// Returns the largest of the three stored prices, checked in store order so that ties go
        /// to the earlier store. Zero prices take part, so a product priced only at one store
        /// returns that price. The final return 10 is reached only when all three comparisons fail.
        /// </summary>
        public float GetHighestPrice(int ID)
        {
            DataSet ds = Adapter.GetSQLTable("Products",("ID="+ID),"",true);
            DataRow[] row= ds.Tables["Products"].Select();
            if ((float)row[0]["PriceMega"] >= (float)row[0]["PriceSupersal"] && (float)row[0]["PriceMega"] >= (float)row[0]["PriceRamiLevy"])
            {
                return (float)row[0]["PriceMega"];
            }
            else if ((float)row[0]["PriceSupersal"] >= (float)row[0]["PriceMega"] && (float)row[0]["PriceSupersal"] >= (float)row[0]["PriceRamiLevy"])
            {
                return (float)row[0]["PriceSupersal"];            
            }
            else if ((float)row[0]["PriceRamiLevy"] >= (float)row[0]["PriceMega"] && (float)row[0]["PriceRamiLevy"] >= (float)row[0]["PriceSupersal"])
            {
                return (float)row[0]["PriceRamiLevy"];
            }
            return 10;
        }
        /// <summary>
        /// Reads the model ID from the details block after stripping CR, LF and quotes. The sale
        /// cells and site images are matched by position. An UPDATE is then written for all three
        /// sale columns, so a store absent from the page, or with no sale, has its previous sale
        /// text cleared to "".
        /// </summary>
        public void UpdateSalesForProduct(string Doc)
        {
            ArrayList arr = Parser.ReturnBetweenTags("<div class=\"ProductDetailsDiv\"", "<div class=\"bottom\">", Doc);
            ArrayList modelTags = Parser.ReturnBetweenTags("model=\"", "unit=", (string)arr[0]);
            string[] Garb = { "\r", "\n", "\"" };
            int ID = int.Parse(Parser.ClearOccurences((string)modelTags[0], Garb));
            ArrayList prices = Parser.ReturnBetweenTags("<span class=\"sprice\">", "</div>", (string)arr[0]);
            ArrayList siteImages = Parser.ReturnBetweenTags("<div class=\"imgDiv\">", "</div>", (string)arr[0]);
            string Megasale="";
            string Supersalsale="";
            string Levysale ="";

            // GetSupermarketIndex returns -1 for an unrecognised site, and that entry is skipped.
            for (int i = 1; i < siteImages.Count + 1; i++)
            {
                if (GetSupermarketIndex((string)siteImages[i-1]) == SUPER_MEGA)
                {
                    Megasale = GetSaleFromText((string)prices[i-1]);

                }
                else if (GetSupermarketIndex((string)siteImages[i-1]) == SUPER_SUPERSAL)
                {
                    Supersalsale = GetSaleFromText((string)prices[i-1]);
                }
                else if (GetSupermarketIndex((string)siteImages[i-1]) == SUPER_RAMI_LEVY)
                {
                    Levysale = GetSaleFromText((string)prices[i-1]);
                }
            }
            string MegaCom = "UPDATE PRODUCTS SET SALEMEGA='" + Adapter.Encode(Megasale) + "' WHERE ID=" + ID;
            string SupersalCom = "UPDATE PRODUCTS SET SALESUPERSAL='" + Adapter.Encode(Supersalsale) + "' WHERE ID=" + ID;
            string LevyCom = "UPDATE PRODUCTS SET SALERAMILEVY='" + Adapter.Encode(Levysale) + "' WHERE ID=" + ID;
            Adapter.RunCommand(MegaCom);
            Adapter.RunCommand(SupersalCom);
            Adapter.RunCommand(LevyCom);
        }
        /// <summary>
        /// Returns "" when the price cell has no sale div. Otherwise it splits the sale block on
        /// CR, LF, quotes and a long run of spaces and returns the seventh piece. Fewer than seven
        /// pieces makes parse[6] throw.
        /// </summary>
        public string GetSaleFromText(string txt)
        {
            ArrayList ar = Parser.ReturnBetweenTags("<div class=\"sale\">", "&lrm;", txt);
            if (ar.Count == 0)
                return "";
            string[] tag = { "\r", "\n", "\"", "                                        " };
            string[] parse = ((string)ar[0]).Split(tag, StringSplitOptions.RemoveEmptyEntries);
            return parse[6];
        }
        /// <summary>
        /// Averages only the non-zero prices, since zero means the store has no price. Example: 4,
        /// 0, 6 give 5. All zeros give 0, avoiding a division by zero.
        /// </summary>
        public float CalcAveragePrice(DataRow Product)
        {
            int divs = 0;
            float aver = 0;
            float MegaP = (float)Product["PriceMega"];
            float SupersalP = (float)Product["PriceSupersal"];
            float LevyP = (float)Product["PriceRamiLevy"];
            if (MegaP != 0)
            {
                aver += MegaP;
                divs++;
            }
            if (SupersalP != 0)
            {
                aver += SupersalP;
                divs++;
            }
            if (LevyP != 0)
            {
                aver += LevyP;
                divs++;
            }
            if (divs != 0)
                aver /= divs;
            return aver;
        }
        /// <summary>
        /// Supersal is checked first, so text containing more than one store name maps to
        /// SUPER_SUPERSAL before the others. Text matching no store returns -1.
        /// </summary>
        public int GetSupermarketIndex(string txt)
        {
            if (txt.IndexOf("שופרסל") != -1)
                return SUPER_SUPERSAL;
            if (txt.IndexOf("מגה") != -1)
                return SUPER_MEGA;
            if (txt.IndexOf("רמי לוי") != -1)
                return SUPER_RAMI_LEVY;
            return -1;
        }
        /// <summary>
        /// Orders the rows by CalcAveragePrice through a DataSeries. After SortByY, ds.Positions is
        /// read as indexes into UnsortedRows, so the output holds the same rows with none added or
        /// dropped. An empty input returns an empty array.
        /// </summary>
        public DataRow[] GetPriceSortedProductsList(DataRow[] UnsortedRows)
        {
            ArrayList ppoints = new ArrayList();
            for (int i = 1; i < UnsortedRows.Length + 1; i++)
            {
                DataPoint temp = new DataPoint(i, CalcAveragePrice(UnsortedRows[i - 1]));
                ppoints.Add(temp);
            }
            DataSeries ds = new DataSeries((DataPoint[])ppoints.ToArray(typeof(DataPoint)));
            ds.SortByY();
            DataRow[] SortedList = new DataRow[UnsortedRows.Length];
            for (int i = 1; i < UnsortedRows.Length + 1; i++)
            {
                SortedList[i - 1] = UnsortedRows[(int)ds.Positions[i - 1]];
            }
            return SortedList;
        }

        public delegate void ProductAddedDlg();

        /// <summary>
        /// Raised by GetAllProducts once for each product it inserts, after that product's prices
        /// have been fetched.
        /// </summary>
        public event ProductAddedDlg ProductAdded;
        /// <summary>
        /// Appends "[id]" to the product text. GetIDFromProduct reads it back. Example: ("Milk",
        /// 42) gives "Milk[42]".
        /// </summary>
        public string AddIDToProduct(string product, int id)
        {

            product += "[" + id + "]";
            return product;
        }
        /// <summary>
        /// Appends "&lt;price&gt;" after any ID suffix. RemovePriceFromProduct takes it off again.
        /// </summary>
        public string AddPriceToProduct(string product, string price)
        {
            product += "<" + price + ">";
            return product;
        }

        /// <summary>
        /// The ID is the second piece after splitting on brackets. Example: "Milk[42]&lt;5.9&gt;"
        /// splits into "Milk", "42", "&lt;5.9&gt;", giving 42. A bracket inside the name shifts the
        /// pieces and breaks the parse.
        /// </summary>
        public int GetIDFromProduct(string product)
        {
            char[] chars = { '[', ']' };
            string[] parses = product.Split(chars,StringSplitOptions.RemoveEmptyEntries);
            return int.Parse(parses[1]);
        }
        /// <summary>
        /// Keeps the text before the first angle bracket. Example: "Milk[42]&lt;5.9&gt;" gives
        /// "Milk[42]".
        /// </summary>
        public string RemovePriceFromProduct(string product)
        {
            char[] chars = { '<','>' };
            string[] parses = product.Split(chars, StringSplitOptions.RemoveEmptyEntries);
            return parses[0];

        }
        /// <summary>
        /// Fills the $ and * placeholders in the listing address with the Super and Category ids
        /// and scans each product container on the page. A product is inserted only when its ID
        /// lookup returned no tables. The INSERT supplies zero prices, Category, empty sale and
        /// image texts and the encoded unit label by column position. GetProductPrices then fills
        /// in the real prices, name, image and sales before ProductAdded is raised.
        /// </summary>
        public void GetAllProducts(int Category,int Super)
        {
            string website = "http://market.zap.co.il/products.aspx?siteid=$&catid=*";
            website = website.Replace("$", Super.ToString());
            website = website.Replace("*", Category.ToString());
            string doc = Parser.OpenWepPage(website);
            ArrayList tags = Parser.ReturnBetweenTags("<div class=\"prodContainer\">", "השווה מחירים למוצר זה", doc);
            for (int i = 1; i < tags.Count + 1; i++)
            {
                ArrayList IDtags = Parser.ReturnBetweenTags("model=\"", "\" unit", (string)tags[i - 1]);
                int ID = int.Parse((string)IDtags[0]);
                ArrayList ProdName1 = Parser.ReturnBetweenTags("<a id=\"mName", "/a>", (string)tags[i - 1]);
                ArrayList ProdName2 = Parser.ReturnBetweenTags(">", "<", (string)ProdName1[0]);
                // Apostrophes are removed rather than doubled before the name is encoded into the
                // INSERT literal.
                ProdName2[0] = ((string)ProdName2[0]).Replace("'", "");
                DataSet ds = Adapter.GetSQLTable("Products", "ID=" + ID,"",true);
                ArrayList UnitsTag = Parser.ReturnBetweenTags("input id=\"txt_Amount", "readonly=", (string)tags[i - 1]);
                string units = "";
                // The presence of the item marker in the amount input chooses the per-item label;
                // otherwise the weight label is used. Unlike GetProductPrices, there is no third
                // label here, and a missing input makes UnitsTag[0] throw.
                if (((string)UnitsTag[0]).IndexOf("יח'") != -1)
                {
                    units = "יחידה";
                }
                else
                    units = "קג";
                if (ds.Tables.Count == 0)
                {
                    string AddCommand = "INSERT INTO PRODUCTS VALUES("+ID+", '"+Adapter.Encode((string)ProdName2[0])+"',0,0,0,"+Category+",'','','','"+Adapter.Encode(units)+"','')";
                    Adapter.RunCommand(AddCommand);
                    GetProductPrices(ID);
                    if (ProductAdded != null)
                        ProductAdded();
                }

            }
        }
    }
}
