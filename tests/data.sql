-- Sample rows for the tests (T-SQL), loaded through the SQL Server stand-in after CreateDB.ashx?SETUP=1,2,3.
USE ABBS2013
GO
INSERT INTO tblUyeUye (UyeSicilNo, FirmaUnvani) VALUES (1, 'Ak 1'), (2, 'Ak 2'), (3, 'Ak 3'), (4, 'Ak 4'), (5, 'Ak 5'), (6, 'Ak 6'),
  (7, 'Ak 7'), (8, 'Ak 8'), (9, 'Ak 9'), (10, 'Ak 10'), (11, 'Ak 11'), (12, 'Yıldız Un');
INSERT INTO GrnPanoMalFiyatListesi (SATIS_MAKBUZ_TARIHI, MAL_ADI, MAL_KODU, URUN_BAREM_ADI, MinFiyat, MaxFiyat, OrtFiyat) VALUES
  ('18.05.2026', 'Buğday', '101', 'Birinci', 10, 12, 11.256), ('18.05.2026', 'Arpa', '201', 'İkinci', 8, 8.5, 8.25),
  ('19.05.2026', 'Buğday', '101', 'Birinci', 10.5, 12.5, 11.5);
GO
USE TelvenorBBS
GO
INSERT INTO R_Bulten (id, TescilTarihi, UrunEnUstGrubu, UrunGrubu, UrunKodu, UrunAdi, Birim, TopMiktar, MinFiyat, AvgFiyat, MaxFiyat, IslemSayisi, SatisSekliKodu) VALUES
  (1, '18.05.2026', 'Hububat', 'Buğday', '101', 'Ekmeklik Buğday', 'KG', 4000, 10, 11.5, 12, 2, '1'),
  (2, '18.05.2026', 'Hububat', 'Arpa', '201', 'Arpa', 'KG', 500, 8, 8, 8, 1, '1'),
  (3, '20.06.2026', 'Hububat', 'Buğday', '101', 'Ekmeklik Buğday', 'KG', 100, 9, 9, 9, 1, '1'),
  (4, CONVERT(DATETIME, '01.01.' + CONVERT(varchar(4), YEAR(GETDATE())), 103), 'Hububat', 'Arpa', '201', 'Arpa', 'KG', 50, 8, 8, 8, 1, '1');
GO
USE BORSA
GO
INSERT INTO UYESICIL (SICILNO, UNVAN, ADRES1, ADRES2, ILCE, IL, TEL1, FAX1, GSM1, WEB, EMAIL, VERGI, VNO, TICSICNO, YETKILIADI,
  UYEDURUM, MESLEK, ASKI, KAPANISTARIH, IHRACAT, ITHALAT, FAALIYETKODU, ACIKLAMA, ACIKLAMA_ENG, ACIKLAMA_ISP) VALUES
  (1001, 'Akdeniz Tarım', 'Liman Cad. 1', 'Kat 2', 'Merkez', 'Mersin', '3240001', '3240002', '5320001', 'akdeniz.example', 'a@akdeniz.example',
   'Mersin VD', '111', 'T-1', 'Ali Veli', 'AKTIF', 'Tüccar', 0, NULL, 1, 0, '2200', 'Hububat ticareti', 'Grain trade', 'Comercio de granos'),
  (1002, 'Bereket Un', 'Sanayi Sit. 5', 'No 3', 'Toroslar', 'Mersin', '3240101', '', '', '', '', 'Toros VD', '222', 'T-2', 'Ayşe Kaya',
   'AKTIF', 'Sanayici', 1, NULL, 0, 1, '2200', 'Un üretimi', 'Flour milling', 'Molienda'),
  (1003, 'Eski Ticaret', 'Çarşı 9', '-', 'Merkez', 'Adana', '3220001', '', '', '', '', 'Seyhan VD', '333', 'T-3', 'Can Er',
   'KAPALI', 'Tüccar', 0, '01.01.2020', 0, 0, '1100', 'Bakliyat', 'Pulses', 'Legumbres'),
  (1004, 'Değişen Gıda', 'Eski Yol 4', 'Daire 1', 'Merkez', 'Tarsus', '3246001', '', '', '', '', 'Tarsus VD', '444', 'T-4', 'Deniz Ak',
   'AKTIF', 'Tüccar', 0, NULL, 0, 0, '1100', 'Gıda', 'Food', 'Comida');
INSERT INTO TblMobilBultenKullTanim (id, KullNo, LoginName, Sifre, KullAdi, KullSoyadi, KullMailAdresi, KullGrupNo, Admin, UyeNo) VALUES
  (1, 'K1', 'ali', 'gizli', 'Ali', 'Veli', 'ali@example.org', '1', 'True', '1001'),
  (2, 'K2', 'ayse', 'eski', 'Ayşe', 'Kaya', 'ayse@example.org', '1', 'False', '1002'),
  (3, 'K3', 'deniz', 'parola', 'Deniz', 'Ak', 'deniz@example.org', '1', 'False', '1004');
INSERT INTO TAHAKKUK_2005 (TAHAKKUKNO, YIL, SICILNO, TAHAKKUKTARIH, TAHAKKUKTUTAR, ACIKLAMA, GECIKME, SEC, ODEME, OD) VALUES
  (1, 2025, 1001, '01.01.2025', 100, 'Aidat 2025', 0, 0, 100, 1),
  (2, 2026, 1001, '01.01.2026', 120, 'Aidat 2026', 5.555, 0, 0, 0),
  (3, 2026, 1002, '01.01.2026', 120, 'Aidat 2026', 0, 0, 0, 0);
INSERT INTO MALANAGRUP_2012 (KOD, GRUPADI, GRUPADI_ENG, GRUPADI_ISP) VALUES (1, 'Hububat', 'Cereals', 'Cereales');
INSERT INTO MALALTGRUP_2012 (KOD, USTKOD, GRUPADI, GRUPADI_ENG, GRUPADI_ISP) VALUES (10, 1, 'Buğday', 'Wheat', 'Trigo'), (20, 1, 'Arpa', 'Barley', 'Cebada');
INSERT INTO MALTANIM_2012 (KOD, USTKOD, MALADI, MALADI_ENG, MALADI_ISP, ESASBRM, YARDBRM) VALUES
  (101, 10, 'Ekmeklik Buğday', 'Bread Wheat', 'Trigo Panificable', 'KG', 'TON'), (201, 20, 'Arpa', 'Barley', 'Cebada', 'KG', 'TON');
INSERT INTO SATIS_2005 (KOD, KISAD) VALUES (1, 'SERBEST'), (2, 'NUMUNE');
-- declarations: two on 18.05.2026, two in June 2019, one on the last day of 2025, one today (member 1003)
INSERT INTO BEYANNAME_2005 (YIL, SUBE, TESCILNO, TARIH, SICILNO) VALUES (2026, 1, 1, '18.05.2026', 1001), (2026, 1, 2, '18.05.2026', 1002),
  (2019, 1, 1, '15.06.2019', 1001), (2019, 1, 2, '17.06.2019', 1002), (2025, 1, 1, '31.12.2025', 1002),
  (2026, 1, 3, CONVERT(DATETIME, CONVERT(varchar(10), GETDATE(), 103), 103), 1003);
INSERT INTO BEYALT_2005 (YIL, SUBE, TESCILNO, SIRA, TFIYAT) VALUES (2026, 1, 1, 1, 10000), (2026, 1, 1, 2, 4000), (2026, 1, 2, 1, 36000),
  (2019, 1, 1, 1, 18000), (2019, 1, 2, 1, 7000), (2025, 1, 1, 1, 4500), (2026, 1, 3, 1, 7700);
INSERT INTO STOK_2005 (YIL, SUBE, TESCILNO, SIRA, MALADI, SATIS, FIYAT, MINFI, MAXFI, ISLFIY, GIRDI, CIKTI, IMIKTAR, ISLADET, CESIT, PROTEIN) VALUES
  (2026, 1, 1, 1, 101, 1, 10, 0, 0, 0, 0, 1000, 1000, 1, 'Bezostaja', 12.5),
  (2026, 1, 1, 2, 201, 1, 8, 0, 0, 0, 0, 500, 500, 1, 'Tokak', 10),
  (2026, 1, 2, 1, 101, 1, 12, 0, 0, 0, 0, 3000, 3000, 2, 'Bezostaja', 12.5),
  (2019, 1, 1, 1, 101, 1, 9, 0, 0, 0, 0, 2000, 2000, 1, 'Bezostaja', 11),
  (2019, 1, 2, 1, 201, 2, 7, 0, 0, 0, 0, 1000, 1000, 1, 'Tokak', 10),
  (2025, 1, 1, 1, 201, 1, 9, 0, 0, 0, 0, 500, 500, 1, 'Tokak', 10),
  (2026, 1, 3, 1, 101, 1, 11, 0, 0, 0, 300, 400, 700, 1, 'Bezostaja', 12);
GO
