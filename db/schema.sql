-- Tables, views, functions and procedures that the handlers read and that CreateDB.ashx does not create.
-- TblMobilBultenKullTanim, AndGunlukBultenTablosu and AndAylikBultenTablosu come from CreateDB.ashx?SETUP=1/2/3.

USE ABBS2013
GO
CREATE TABLE [dbo].[tblUyeUye](
	[UyeSicilNo] [int] NOT NULL,
	[FirmaUnvani] [nvarchar](200) NULL,
 CONSTRAINT [PK_tblUyeUye] PRIMARY KEY CLUSTERED ([UyeSicilNo] ASC)
)
GO
CREATE TABLE [dbo].[GrnPanoMalFiyatListesi](
	[SATIS_MAKBUZ_TARIHI] [datetime] NULL,
	[MAL_ADI] [nvarchar](100) NULL,
	[MAL_KODU] [nvarchar](20) NULL,
	[URUN_BAREM_ADI] [nvarchar](100) NULL,
	[MinFiyat] [float] NULL,
	[MaxFiyat] [float] NULL,
	[OrtFiyat] [float] NULL
)
GO

USE TelvenorBBS
GO
-- id stands first: DataTableToJSon needs a listed column last, and TescilTarihli does not list id
CREATE TABLE [dbo].[R_Bulten](
	[id] [int] NOT NULL,
	[TescilTarihi] [datetime] NULL,
	[UrunEnUstGrubu] [nvarchar](100) NULL,
	[UrunGrubu] [nvarchar](100) NULL,
	[UrunKodu] [nvarchar](20) NULL,
	[UrunAdi] [nvarchar](100) NULL,
	[Birim] [nvarchar](20) NULL,
	[TopMiktar] [float] NULL,
	[MinFiyat] [float] NULL,
	[AvgFiyat] [float] NULL,
	[MaxFiyat] [float] NULL,
	[IslemSayisi] [int] NULL,
	[SatisSekliKodu] [nvarchar](20) NULL,
 CONSTRAINT [PK_R_Bulten] PRIMARY KEY CLUSTERED ([id] ASC)
)
GO

USE BORSA
GO
CREATE TABLE [dbo].[UYESICIL](
	[SICILNO] [int] NOT NULL,
	[UNVAN] [nvarchar](200) NULL,
	[ADRES1] [nvarchar](200) NULL,
	[ADRES2] [nvarchar](200) NULL,
	[ILCE] [nvarchar](50) NULL,
	[IL] [nvarchar](50) NULL,
	[TEL1] [nvarchar](30) NULL,
	[TEL2] [nvarchar](30) NULL,
	[FAX1] [nvarchar](30) NULL,
	[FAX2] [nvarchar](30) NULL,
	[GSM1] [nvarchar](30) NULL,
	[WEB] [nvarchar](100) NULL,
	[EMAIL] [nvarchar](100) NULL,
	[VERGI] [nvarchar](50) NULL,
	[VNO] [nvarchar](20) NULL,
	[TICSICNO] [nvarchar](20) NULL,
	[YETKILIADI] [nvarchar](100) NULL,
	[UYEDURUM] [nvarchar](20) NULL,
	[DERECE] [nvarchar](10) NULL,
	[MESLEK] [nvarchar](100) NULL,
	[ASKI] [int] NULL,
	[KAYITTARIH] [datetime] NULL,
	[KAPANISTARIH] [datetime] NULL,
	[IHRACAT] [int] NULL,
	[ITHALAT] [int] NULL,
	[FAALIYETKODU] [nvarchar](10) NULL,
	[ACIKLAMA] [nvarchar](200) NULL,
	[ACIKLAMA_ENG] [nvarchar](200) NULL,
	[ACIKLAMA_ISP] [nvarchar](200) NULL,
 CONSTRAINT [PK_UYESICIL] PRIMARY KEY CLUSTERED ([SICILNO] ASC)
)
GO
CREATE VIEW [dbo].[GrnUyeListesi] AS
SELECT SICILNO, UNVAN, ADRES1, ADRES2, ILCE, IL, TEL1, TEL2, FAX1, FAX2, GSM1, WEB, EMAIL, VERGI, VNO, TICSICNO, YETKILIADI,
       UYEDURUM, DERECE, MESLEK, ASKI, KAYITTARIH, KAPANISTARIH, IHRACAT, ITHALAT, FAALIYETKODU, ACIKLAMA, ACIKLAMA_ENG, ACIKLAMA_ISP
FROM dbo.UYESICIL
GO
CREATE VIEW [dbo].[Json_Uyelistesi] AS
SELECT SICILNO AS Uyesicilno, UNVAN AS FirmaUnvani, ACIKLAMA AS NaceAdi
FROM dbo.UYESICIL
GO
CREATE TABLE [dbo].[TAHAKKUK_2005](
	[TAHAKKUKNO] [int] NOT NULL,
	[YIL] [int] NULL,
	[SICILNO] [int] NULL,
	[TAHAKKUKTARIH] [datetime] NULL,
	[TAHAKKUKTUTAR] [float] NULL,
	[ACIKLAMA] [nvarchar](200) NULL,
	[ODEMETARIH] [datetime] NULL,
	[GECIKME] [float] NULL,
	[FISNO] [nvarchar](50) NULL,
	[SEC] [int] NULL,
	[ODEME] [float] NULL,
	[OD] [int] NULL,
	[REFNO] [nvarchar](50) NULL,
 CONSTRAINT [PK_TAHAKKUK_2005] PRIMARY KEY CLUSTERED ([TAHAKKUKNO] ASC)
)
GO
CREATE TABLE [dbo].[TAHAKKUK_LOG](
	[TAHAKKUKNO] [int] NULL,
	[SICILNO] [int] NULL,
	[TAHAKKUKTUTAR] [float] NULL,
	[GECIKME] [float] NULL,
	[ODEMETARIH] [datetime] NULL,
	[ACIKLAMA] [nvarchar](200) NULL,
	[FISNO] [nvarchar](50) NULL
)
GO

-- Trade: a declaration (BEYANNAME) of a member, its lines (BEYALT) and their goods (STOK), by product (MALTANIM)
-- in a sub-group (MALALTGRUP) of a main group (MALANAGRUP), sold in a way of sale (SATIS).
CREATE TABLE [dbo].[MALANAGRUP_2012](
	[KOD] [int] NOT NULL,
	[GRUPADI] [nvarchar](100) NULL,
	[GRUPADI_ENG] [nvarchar](100) NULL,
	[GRUPADI_ISP] [nvarchar](100) NULL,
 CONSTRAINT [PK_MALANAGRUP_2012] PRIMARY KEY CLUSTERED ([KOD] ASC)
)
GO
CREATE TABLE [dbo].[MALALTGRUP_2012](
	[KOD] [int] NOT NULL,
	[USTKOD] [int] NULL,
	[GRUPADI] [nvarchar](100) NULL,
	[GRUPADI_ENG] [nvarchar](100) NULL,
	[GRUPADI_ISP] [nvarchar](100) NULL,
 CONSTRAINT [PK_MALALTGRUP_2012] PRIMARY KEY CLUSTERED ([KOD] ASC)
)
GO
CREATE TABLE [dbo].[MALTANIM_2012](
	[KOD] [int] NOT NULL,
	[USTKOD] [int] NULL,
	[MALADI] [nvarchar](100) NULL,
	[MALADI_ENG] [nvarchar](100) NULL,
	[MALADI_ISP] [nvarchar](100) NULL,
	[ESASBRM] [nvarchar](10) NULL,
	[YARDBRM] [nvarchar](10) NULL,
 CONSTRAINT [PK_MALTANIM_2012] PRIMARY KEY CLUSTERED ([KOD] ASC)
)
GO
CREATE TABLE [dbo].[SATIS_2005](
	[KOD] [int] NOT NULL,
	[KISAD] [nvarchar](50) NULL,
 CONSTRAINT [PK_SATIS_2005] PRIMARY KEY CLUSTERED ([KOD] ASC)
)
GO
CREATE TABLE [dbo].[BEYANNAME_2005](
	[YIL] [int] NOT NULL,
	[SUBE] [int] NOT NULL,
	[TESCILNO] [int] NOT NULL,
	[TARIH] [datetime] NULL,
	[SICILNO] [int] NULL,
 CONSTRAINT [PK_BEYANNAME_2005] PRIMARY KEY CLUSTERED ([YIL] ASC, [SUBE] ASC, [TESCILNO] ASC)
)
GO
CREATE TABLE [dbo].[BEYALT_2005](
	[YIL] [int] NOT NULL,
	[SUBE] [int] NOT NULL,
	[TESCILNO] [int] NOT NULL,
	[SIRA] [int] NOT NULL,
	[TFIYAT] [float] NULL,
 CONSTRAINT [PK_BEYALT_2005] PRIMARY KEY CLUSTERED ([YIL] ASC, [SUBE] ASC, [TESCILNO] ASC, [SIRA] ASC)
)
GO
CREATE TABLE [dbo].[STOK_2005](
	[YIL] [int] NOT NULL,
	[SUBE] [int] NOT NULL,
	[TESCILNO] [int] NOT NULL,
	[SIRA] [int] NOT NULL,
	[MALADI] [int] NULL,
	[SATIS] [int] NULL,
	[FIYAT] [float] NULL,
	[MINFI] [float] NULL,
	[MAXFI] [float] NULL,
	[ISLFIY] [float] NULL,
	[GIRDI] [float] NULL,
	[CIKTI] [float] NULL,
	[IMIKTAR] [float] NULL,
	[ISLADET] [int] NULL,
	[CESIT] [nvarchar](50) NULL,
	[PROTEIN] [float] NULL,
 CONSTRAINT [PK_STOK_2005] PRIMARY KEY CLUSTERED ([YIL] ASC, [SUBE] ASC, [TESCILNO] ASC, [SIRA] ASC)
)
GO

-- The instant bulletin of the day @Tarih ('dd.MM.yyyy HH:mm:ss'); prices as text, as BultenAnlik converts them.
CREATE FUNCTION [dbo].[AndAnlikBultenTablosu](@Tarih nvarchar(50))
RETURNS TABLE
AS
RETURN
(
	SELECT ag.GRUPADI AS ANAGRUP, ag.GRUPADI_ENG AS ANAGRUP_ENG, ag.GRUPADI_ISP AS ANAGRUP_ISP,
	       g.GRUPADI AS ALTGRUP, g.GRUPADI_ENG AS ALTGRUP_ENG, g.GRUPADI_ISP AS ALTGRUP_ISP,
	       m.MALADI AS MAL, m.MALADI_ENG AS MAL_ENG, m.MALADI_ISP AS MAL_ISP, m.KOD, ag.KOD AS ANAKOD, g.KOD AS ALTKOD, m.ESASBRM, m.YARDBRM,
	       CONVERT(varchar(30), MIN(s.FIYAT)) AS MINFIYAT, CONVERT(varchar(30), MAX(s.FIYAT)) AS MAXFIYAT,
	       CONVERT(varchar(30), SUM(s.FIYAT * (s.GIRDI + s.CIKTI)) / SUM(s.GIRDI + s.CIKTI)) AS ORTFIYAT,
	       SUM(s.GIRDI + s.CIKTI) AS MIKTAR, SUM(s.IMIKTAR) AS ILKMIKTAR, SUM(a.TFIYAT) AS TUTAR
	FROM dbo.BEYANNAME_2005 b
	INNER JOIN dbo.BEYALT_2005 a ON a.YIL = b.YIL AND a.SUBE = b.SUBE AND a.TESCILNO = b.TESCILNO
	INNER JOIN dbo.STOK_2005 s ON s.YIL = a.YIL AND s.SUBE = a.SUBE AND s.TESCILNO = a.TESCILNO AND s.SIRA = a.SIRA
	INNER JOIN dbo.MALTANIM_2012 m ON m.KOD = s.MALADI
	INNER JOIN dbo.MALALTGRUP_2012 g ON g.KOD = m.USTKOD
	INNER JOIN dbo.MALANAGRUP_2012 ag ON ag.KOD = g.USTKOD
	WHERE b.TARIH = CONVERT(DATETIME, @Tarih, 103)
	GROUP BY ag.GRUPADI, ag.GRUPADI_ENG, ag.GRUPADI_ISP, g.GRUPADI, g.GRUPADI_ENG, g.GRUPADI_ISP,
	         m.MALADI, m.MALADI_ENG, m.MALADI_ISP, m.KOD, ag.KOD, g.KOD, m.ESASBRM, m.YARDBRM
)
GO

-- The day's bulletin by product and way of sale.
CREATE VIEW [dbo].[GrnAnlikBultenGunluk] AS
SELECT b.TARIH AS TescilTarihi, m.MALADI AS UrunAdi, MIN(s.FIYAT) AS MinFiyat, MAX(s.FIYAT) AS MaxFiyat,
       SUM(s.FIYAT * (s.GIRDI + s.CIKTI)) / SUM(s.GIRDI + s.CIKTI) AS OrtFiyat, SUM(s.GIRDI + s.CIKTI) AS Miktar,
       SUM(a.TFIYAT) AS IslTut, st.KISAD AS Satis, m.ESASBRM AS Birimi, SUM(s.ISLADET) AS MuamAd, ag.GRUPADI AS Ust3Adi,
       m.KOD, m.KOD AS SIRALAMA
FROM dbo.BEYANNAME_2005 b
INNER JOIN dbo.BEYALT_2005 a ON a.YIL = b.YIL AND a.SUBE = b.SUBE AND a.TESCILNO = b.TESCILNO
INNER JOIN dbo.STOK_2005 s ON s.YIL = a.YIL AND s.SUBE = a.SUBE AND s.TESCILNO = a.TESCILNO AND s.SIRA = a.SIRA
INNER JOIN dbo.SATIS_2005 st ON st.KOD = s.SATIS
INNER JOIN dbo.MALTANIM_2012 m ON m.KOD = s.MALADI
INNER JOIN dbo.MALALTGRUP_2012 g ON g.KOD = m.USTKOD
INNER JOIN dbo.MALANAGRUP_2012 ag ON ag.KOD = g.USTKOD
GROUP BY b.TARIH, m.MALADI, st.KISAD, m.ESASBRM, ag.GRUPADI, m.KOD
GO

-- The bulletin between two days (BultenGunluk before 2021), by product and way of sale.
CREATE PROCEDURE [dbo].[SP_Bulten] @BasTarih datetime, @BitTarih datetime
AS
SELECT m.MALADI AS UrunAdi, MIN(s.FIYAT) AS MinFiyat, MAX(s.FIYAT) AS MaxFiyat,
       ROUND(SUM(s.FIYAT * (s.GIRDI + s.CIKTI)) / SUM(s.GIRDI + s.CIKTI), 3) AS OrtFiyat, SUM(s.GIRDI + s.CIKTI) AS Miktar,
       st.KISAD AS Satis, SUM(s.ISLADET) AS MuamAd, ROW_NUMBER() OVER (ORDER BY m.MALADI, st.KISAD) AS id
FROM dbo.BEYANNAME_2005 b
INNER JOIN dbo.BEYALT_2005 a ON a.YIL = b.YIL AND a.SUBE = b.SUBE AND a.TESCILNO = b.TESCILNO
INNER JOIN dbo.STOK_2005 s ON s.YIL = a.YIL AND s.SUBE = a.SUBE AND s.TESCILNO = a.TESCILNO AND s.SIRA = a.SIRA
INNER JOIN dbo.SATIS_2005 st ON st.KOD = s.SATIS
INNER JOIN dbo.MALTANIM_2012 m ON m.KOD = s.MALADI
WHERE b.TARIH BETWEEN @BasTarih AND @BitTarih
GROUP BY m.MALADI, st.KISAD
ORDER BY id
GO

-- A member's quantities by product in the year @YIL.
CREATE FUNCTION [dbo].[UyeIslemHacim](@UYENO int, @YIL nvarchar(4))
RETURNS TABLE
AS
RETURN
(
	SELECT b.SICILNO AS UYENO, SUM(s.GIRDI) AS GIRDI, SUM(s.CIKTI) AS CIKTI, m.KOD AS MAL, m.MALADI,
	       g.GRUPADI AS USTGRUP, ag.GRUPADI AS ANAGRUP, m.ESASBRM
	FROM dbo.BEYANNAME_2005 b
	INNER JOIN dbo.STOK_2005 s ON s.YIL = b.YIL AND s.SUBE = b.SUBE AND s.TESCILNO = b.TESCILNO
	INNER JOIN dbo.MALTANIM_2012 m ON m.KOD = s.MALADI
	INNER JOIN dbo.MALALTGRUP_2012 g ON g.KOD = m.USTKOD
	INNER JOIN dbo.MALANAGRUP_2012 ag ON ag.KOD = g.USTKOD
	WHERE b.SICILNO = @UYENO
	  AND b.TARIH BETWEEN CONVERT(DATETIME, '01.01.' + @YIL + ' 00:00:00', 103) AND CONVERT(DATETIME, '31.12.' + @YIL + ' 23:59:59', 103)
	GROUP BY b.SICILNO, m.KOD, m.MALADI, g.GRUPADI, ag.GRUPADI, m.ESASBRM
)
GO

-- Sales between two days by day, product and variety; @MAL, when not empty, a sub-group's code; @DIL 1 Turkish, 2 English, 3 Spanish.
CREATE PROCEDURE [dbo].[SP_SatisVerileriTarihli] @BasTarih datetime, @BitTarih datetime, @MAL nvarchar(20), @DIL int
AS
SELECT b.TARIH, m.KOD AS MAL, CASE @DIL WHEN 2 THEN m.MALADI_ENG WHEN 3 THEN m.MALADI_ISP ELSE m.MALADI END AS MALADI,
       SUM(s.GIRDI + s.CIKTI) AS KILO, MIN(s.FIYAT) AS EnAz, MAX(s.FIYAT) AS EnCok, ROUND(AVG(s.FIYAT), 3) AS Ort,
       ROUND(SUM(s.FIYAT * (s.GIRDI + s.CIKTI)) / SUM(s.GIRDI + s.CIKTI), 3) AS FIYAT, MONTH(b.TARIH) AS Ay, YEAR(b.TARIH) AS Yil,
       COUNT(*) AS Adet, CASE @DIL WHEN 2 THEN g.GRUPADI_ENG WHEN 3 THEN g.GRUPADI_ISP ELSE g.GRUPADI END AS ALTGRUPADI, s.CESIT
FROM dbo.BEYANNAME_2005 b
INNER JOIN dbo.STOK_2005 s ON s.YIL = b.YIL AND s.SUBE = b.SUBE AND s.TESCILNO = b.TESCILNO
INNER JOIN dbo.MALTANIM_2012 m ON m.KOD = s.MALADI
INNER JOIN dbo.MALALTGRUP_2012 g ON g.KOD = m.USTKOD
WHERE b.TARIH BETWEEN @BasTarih AND @BitTarih AND (@MAL = '' OR CONVERT(varchar(20), g.KOD) = @MAL)
GROUP BY b.TARIH, m.KOD, m.MALADI, m.MALADI_ENG, m.MALADI_ISP, g.GRUPADI, g.GRUPADI_ENG, g.GRUPADI_ISP, s.CESIT
ORDER BY b.TARIH, m.KOD
GO

-- Sales between two days by day, product, variety and protein, with the product's groups.
CREATE PROCEDURE [dbo].[SP_UrunCesitSatisTarihli] @BasTarih datetime, @BitTarih datetime, @MAL nvarchar(20), @DIL int
AS
SELECT b.TARIH, m.KOD AS MAL, CASE @DIL WHEN 2 THEN m.MALADI_ENG WHEN 3 THEN m.MALADI_ISP ELSE m.MALADI END AS MALADI,
       SUM(s.GIRDI + s.CIKTI) AS KILO, s.PROTEIN AS Protein, g.KOD AS ALTKOD, ag.KOD AS USTKOD,
       ROUND(SUM(s.FIYAT * (s.GIRDI + s.CIKTI)) / SUM(s.GIRDI + s.CIKTI), 3) AS FIYAT, MONTH(b.TARIH) AS Ay, YEAR(b.TARIH) AS Yil,
       CASE @DIL WHEN 2 THEN ag.GRUPADI_ENG WHEN 3 THEN ag.GRUPADI_ISP ELSE ag.GRUPADI END AS USTGRUPAD,
       CASE @DIL WHEN 2 THEN g.GRUPADI_ENG WHEN 3 THEN g.GRUPADI_ISP ELSE g.GRUPADI END AS ALTGRUPADI, s.CESIT
FROM dbo.BEYANNAME_2005 b
INNER JOIN dbo.STOK_2005 s ON s.YIL = b.YIL AND s.SUBE = b.SUBE AND s.TESCILNO = b.TESCILNO
INNER JOIN dbo.MALTANIM_2012 m ON m.KOD = s.MALADI
INNER JOIN dbo.MALALTGRUP_2012 g ON g.KOD = m.USTKOD
INNER JOIN dbo.MALANAGRUP_2012 ag ON ag.KOD = g.USTKOD
WHERE b.TARIH BETWEEN @BasTarih AND @BitTarih AND (@MAL = '' OR CONVERT(varchar(20), g.KOD) = @MAL)
GROUP BY b.TARIH, m.KOD, m.MALADI, m.MALADI_ENG, m.MALADI_ISP, s.PROTEIN, g.KOD, ag.KOD,
         ag.GRUPADI, ag.GRUPADI_ENG, ag.GRUPADI_ISP, g.GRUPADI, g.GRUPADI_ENG, g.GRUPADI_ISP, s.CESIT
ORDER BY b.TARIH, m.KOD
GO

-- Registrations between two days by day, product, variety and way of sale; @UrunGrubu, when not empty, a sub-group's code.
CREATE PROCEDURE [dbo].[SP_TescilTarihli] @BasTarih datetime, @BitTarih datetime, @DIL int, @UrunGrubu nvarchar(20)
AS
SELECT b.TARIH, m.KOD AS MAL, CASE @DIL WHEN 2 THEN m.MALADI_ENG WHEN 3 THEN m.MALADI_ISP ELSE m.MALADI END AS MALADI,
       SUM(s.GIRDI + s.CIKTI) AS KILO, COUNT(*) AS Adet, MIN(s.FIYAT) AS EnAz, MAX(s.FIYAT) AS EnCok,
       ROUND(SUM(s.FIYAT * (s.GIRDI + s.CIKTI)) / SUM(s.GIRDI + s.CIKTI), 3) AS FIYAT, MONTH(b.TARIH) AS Ay, YEAR(b.TARIH) AS Yil,
       ROUND(AVG(s.FIYAT), 3) AS Ort, CASE @DIL WHEN 2 THEN g.GRUPADI_ENG WHEN 3 THEN g.GRUPADI_ISP ELSE g.GRUPADI END AS ALTGRUPADI,
       s.CESIT, m.ESASBRM AS BIRIM, st.KISAD
FROM dbo.BEYANNAME_2005 b
INNER JOIN dbo.STOK_2005 s ON s.YIL = b.YIL AND s.SUBE = b.SUBE AND s.TESCILNO = b.TESCILNO
INNER JOIN dbo.SATIS_2005 st ON st.KOD = s.SATIS
INNER JOIN dbo.MALTANIM_2012 m ON m.KOD = s.MALADI
INNER JOIN dbo.MALALTGRUP_2012 g ON g.KOD = m.USTKOD
WHERE b.TARIH BETWEEN @BasTarih AND @BitTarih AND (@UrunGrubu = '' OR CONVERT(varchar(20), g.KOD) = @UrunGrubu)
GROUP BY b.TARIH, m.KOD, m.MALADI, m.MALADI_ENG, m.MALADI_ISP, g.GRUPADI, g.GRUPADI_ENG, g.GRUPADI_ISP, s.CESIT, m.ESASBRM, st.KISAD
ORDER BY b.TARIH, m.KOD
GO

-- Sales by product over all days, names in the language @Dil (DinamikRapor's json_satisverileri_urunbazindaceviri_v2).
CREATE PROCEDURE [dbo].[SP_Json_SatisVerileri_UrunBazindaCeviri_v2] @Dil int
AS
SELECT m.KOD AS MAL, CASE @Dil WHEN 2 THEN m.MALADI_ENG WHEN 3 THEN m.MALADI_ISP ELSE m.MALADI END AS MALADI,
       CASE @Dil WHEN 2 THEN g.GRUPADI_ENG WHEN 3 THEN g.GRUPADI_ISP ELSE g.GRUPADI END AS ALTGRUPADI,
       SUM(s.GIRDI + s.CIKTI) AS KILO, MIN(s.FIYAT) AS EnAz, MAX(s.FIYAT) AS EnCok, ROUND(AVG(s.FIYAT), 3) AS Ort, COUNT(*) AS Adet
FROM dbo.STOK_2005 s
INNER JOIN dbo.MALTANIM_2012 m ON m.KOD = s.MALADI
INNER JOIN dbo.MALALTGRUP_2012 g ON g.KOD = m.USTKOD
GROUP BY m.KOD, m.MALADI, m.MALADI_ENG, m.MALADI_ISP, g.GRUPADI, g.GRUPADI_ENG, g.GRUPADI_ISP
ORDER BY m.KOD
GO
