-- SuperPricesDll's database: the supermarket catalogue that SuperPricesDB reads and writes.
-- Text columns hold LSQLAdapter.Encode's output (about twelve characters per input character).
CREATE TABLE IF NOT EXISTS Categories (
  ID INT PRIMARY KEY,
  Name TEXT NOT NULL
);
CREATE TABLE IF NOT EXISTS SubCategories (
  ID INT PRIMARY KEY,
  Name TEXT NOT NULL,
  CategoryID INT NOT NULL
);
CREATE TABLE IF NOT EXISTS Products (
  ID INT PRIMARY KEY,
  Name TEXT NOT NULL,
  PriceMega FLOAT NOT NULL DEFAULT 0,
  PriceSupersal FLOAT NOT NULL DEFAULT 0,
  PriceRamiLevy FLOAT NOT NULL DEFAULT 0,
  SubCategoryID INT NOT NULL,
  SaleMega TEXT NOT NULL,
  SaleSupersal TEXT NOT NULL,
  SaleRamiLevy TEXT NOT NULL,
  Units TEXT NOT NULL,
  ImageURL TEXT NOT NULL
);
