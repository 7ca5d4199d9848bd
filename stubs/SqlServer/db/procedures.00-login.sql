-- Login procedures. Other areas add their own procedures.<area>.sql beside this file.

-- Called with @USERCODE + @PASSWORD (login) or with @ID alone; a call by user code always checks
-- the password, so a NULL @PASSWORD matches no row.
CREATE PROCEDURE SP_USER_MAIN_LIST AS
SELECT ID, USERCODE, DESCRIPTION, AKTIF, ADMIN
FROM TBL_USER_MAIN
WHERE (@ID IS NOT NULL OR @USERCODE IS NOT NULL)
  AND (@ID IS NULL OR ID = @ID)
  AND (@USERCODE IS NULL OR (USERCODE = @USERCODE AND PASSWORD = @PASSWORD))
ORDER BY ID;
GO
