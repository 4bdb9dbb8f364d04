// The price site's stand-in for SuperPricesDll (market.zap.co.il can't be had here): a small HTTP server on
// 127.0.0.1, reached through http_proxy=http://127.0.0.1:PORT, that answers productcard.aspx?modelid=N and
// products.aspx?siteid=S&catid=C with pages made from a catalogue file, in the markup SuperPricesDB reads.
// Catalogue: one product a line, tab-separated: model id, name, category id, units ("יח'" or "קג"), then
// for מגה, שופרסל and רמי לוי each a price (0: not sold there) and a sale text ("" or e.g. "קנה 3 ב- 20").
// Usage: PriceSite.exe PORT CATALOGUE
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PriceSite
{
    public class Product
    {
        public int Model;
        public string Name;
        public int Category;
        public string Units;
        public float[] Prices = new float[3];
        public string[] Sales = new string[3];
    }

    public class PriceSiteServer
    {
        public static readonly string[] Stores = { "מגה", "שופרסל", "רמי לוי" };
        public readonly List<Product> Catalogue = new List<Product>();
        private TcpListener listener;

        public PriceSiteServer(string catalogueFile)
        {
            foreach (string line in File.ReadAllLines(catalogueFile, Encoding.UTF8))
            {
                if (line.Trim() == "" || line.StartsWith("#")) continue;
                string[] f = line.Split('\t');
                Product p = new Product { Model = int.Parse(f[0]), Name = f[1], Category = int.Parse(f[2]), Units = f[3] };
                for (int s = 0; s < 3; s++)
                {
                    p.Prices[s] = float.Parse(f[4 + 2 * s], System.Globalization.CultureInfo.InvariantCulture);
                    p.Sales[s] = f.Length > 5 + 2 * s ? f[5 + 2 * s] : "";
                }
                Catalogue.Add(p);
            }
        }

        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop() { listener.Stop(); }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Answer(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string requestLine = reader.ReadLine() ?? "";
                while (!string.IsNullOrEmpty(reader.ReadLine())) { } // headers
                string[] parts = requestLine.Split(' ');
                string page = parts.Length > 1 ? Page(parts[1]) : null;
                byte[] body = Encoding.UTF8.GetBytes(page ?? "<html><body>not found</body></html>");
                string head = (page == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") +
                    "\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                byte[] h = Encoding.ASCII.GetBytes(head);
                stream.Write(h, 0, h.Length);
                stream.Write(body, 0, body.Length);
            }
        }

        /// <summary>The page for a proxied (absolute) or plain path, or null when there is none.</summary>
        public string Page(string target)
        {
            Uri uri = new Uri(new Uri("http://market.zap.co.il/"), target);
            Dictionary<string, string> query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string kv in uri.Query.TrimStart('?').Split('&'))
            {
                int eq = kv.IndexOf('=');
                if (eq > 0) query[kv.Substring(0, eq)] = Uri.UnescapeDataString(kv.Substring(eq + 1));
            }
            string value;
            int id;
            string path = uri.AbsolutePath.ToLowerInvariant();
            if (path.EndsWith("/productcard.aspx") && query.TryGetValue("modelid", out value) && int.TryParse(value, out id))
            {
                Product p = Catalogue.Find(x => x.Model == id);
                return p == null ? null : ProductCard(p);
            }
            if (path.EndsWith("/products.aspx") && query.TryGetValue("catid", out value) && int.TryParse(value, out id))
                return ProductList(id);
            return null;
        }

        private static string ProductCard(Product p)
        {
            StringBuilder s = new StringBuilder("<html><body>\r\n");
            s.Append("<div class=\"ProductDetailsDiv\" model=\"" + p.Model + "\" unit=\"1\">\r\n");
            s.Append("<img id=\"uc_ProductDetails_img_ProdImage\" title=\"" + p.Name + "\" src=\"http://market.zap.co.il/images/" + p.Model + ".jpg\"alt=\"" + p.Name + "\" style=\"border:0\" />\r\n");
            s.Append("<input id=\"txt_Amount" + p.Model + "\" value=\"1 " + p.Units + "\" readonly=\"readonly\" />\r\n");
            s.Append("<div class=\"prices\">\r\n");
            for (int i = 0; i < 3; i++)
            {
                if (p.Prices[i] == 0) continue;
                s.Append("<div class=\"row\"><div class=\"imgDiv\"><img id=\"img_SiteImage\" title=\"" + Stores[i] + "\" src=\"/sites/" + i + ".png\" /></div>");
                s.Append("<span class=\"sprice\">" + p.Prices[i].ToString(System.Globalization.CultureInfo.InvariantCulture) + "&lrm;</span>");
                if (p.Sales[i] != "")
                    s.Append("<div class=\"sale\">\r\n<span class=\"saleTitle\">מבצע</span>\r\n" + new string(' ', 40) +
                        "<b title=\"sale\">\r\n" + new string(' ', 40) + p.Sales[i] + "&lrm;</div>");
                s.Append("</div>\r\n");
            }
            s.Append("</div>\r\n<div class=\"bottom\"></div>\r\n</div>\r\n</body></html>");
            return s.ToString();
        }

        private string ProductList(int category)
        {
            StringBuilder s = new StringBuilder("<html><body>\r\n");
            foreach (Product p in Catalogue)
            {
                if (p.Category != category) continue;
                s.Append("<div class=\"prodContainer\">\r\n<div model=\"" + p.Model + "\" unit=\"1\"></div>\r\n");
                s.Append("<a id=\"mName" + p.Model + "\" href=\"productcard.aspx?modelid=" + p.Model + "\">" + p.Name + "</a>\r\n");
                s.Append("<input id=\"txt_Amount" + p.Model + "\" value=\"1 " + p.Units + "\" readonly=\"readonly\" />\r\n");
                s.Append("<a href=\"productcard.aspx?modelid=" + p.Model + "\">השווה מחירים למוצר זה</a>\r\n</div>\r\n");
            }
            return s.Append("</body></html>").ToString();
        }

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: PriceSite.exe PORT CATALOGUE");
                return 2;
            }
            PriceSiteServer server = new PriceSiteServer(args[1]);
            int port = server.Start(int.Parse(args[0]));
            Console.WriteLine("price site on 127.0.0.1:" + port + " with " + server.Catalogue.Count + " products");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
