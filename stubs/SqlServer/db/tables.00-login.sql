-- Login data (plain SQLite). Other areas add their own tables.<area>.sql beside this file.
CREATE TABLE TBL_USER_MAIN (
    ID INTEGER PRIMARY KEY,
    USERCODE NVARCHAR(50) NOT NULL COLLATE NOCASE,
    PASSWORD NVARCHAR(50),
    DESCRIPTION NVARCHAR(100),
    AKTIF BOOLEAN NOT NULL DEFAULT 1,
    ADMIN BOOLEAN NOT NULL DEFAULT 0,
    CREATEDATE DATETIME DEFAULT (getdate())
);
INSERT INTO TBL_USER_MAIN (ID, USERCODE, PASSWORD, DESCRIPTION, AKTIF, ADMIN) VALUES
    (1, 'admin', '1234', 'Yönetici', 1, 1),
    (2, 'pasif', '1234', 'Pasif kullanıcı', 0, 0),
    (3, 'satis', '1234', 'Satış Temsilcisi', 1, 0);
