-- The portal's database for SQL Server: its tables and the stored procedures that the data access
-- classes in src/DataAccess call. Run it once on an empty database (sqlcmd -i Portal.sql). The SQL
-- Server stand-in in stubs/ runs the same procedures, with the same rules, over in-memory tables.
-- Values only ever come in as parameters; no SQL text is built from them.

CREATE TABLE dbo.Users
(
    UserId          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FirstName       nvarchar(256) NOT NULL,
    MiddleName      nvarchar(256) NULL,
    LastName        nvarchar(256) NOT NULL,
    NickName        nvarchar(256) NOT NULL,
    DisplayName     nvarchar(256) NULL,
    Mobile          nvarchar(256) NULL,
    IsAdmin         bit NULL,
    WorkingLocation nvarchar(256) NULL,
    DOB             datetime NULL,
    OfficeNumber    nvarchar(256) NULL,
    OfficeNumberExt nvarchar(256) NULL,
    DirectNumber    nvarchar(256) NULL,
    Email           nvarchar(256) NOT NULL,
    EmpId           nvarchar(256) NOT NULL,
    RoleId          int NOT NULL,
    GroupId         int NULL,
    ReportingToId   int NULL,
    Team            nvarchar(256) NULL,
    DateOfJoin      datetime NULL,
    IsActive        bit NULL,
    IsBlocked       bit NULL,
    IsApproved      bit NULL,
    Password        nvarchar(256) NOT NULL,
    CreatedBy       int NULL,
    CreatedDate     datetime NULL,
    ModifiedBy      int NULL,
    ModifiedDate    datetime NULL
);
GO

CREATE PROCEDURE dbo.UsersInsert
    @UserId int OUTPUT,
    @FirstName nvarchar(256),
    @MiddleName nvarchar(256),
    @LastName nvarchar(256),
    @NickName nvarchar(256),
    @DisplayName nvarchar(256),
    @Mobile nvarchar(256),
    @IsAdmin bit,
    @WorkingLocation nvarchar(256),
    @DOB datetime,
    @OfficeNumber nvarchar(256),
    @OfficeNumberExt nvarchar(256),
    @DirectNumber nvarchar(256),
    @Email nvarchar(256),
    @EmpId nvarchar(256),
    @RoleId int,
    @GroupId int,
    @ReportingToId int,
    @Team nvarchar(256),
    @DateOfJoin datetime,
    @IsActive bit,
    @IsBlocked bit,
    @IsApproved bit,
    @Password nvarchar(256),
    @CreatedBy int
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO dbo.Users (FirstName, MiddleName, LastName, NickName, DisplayName, Mobile, IsAdmin,
            WorkingLocation, DOB, OfficeNumber, OfficeNumberExt, DirectNumber, Email, EmpId, RoleId,
            GroupId, ReportingToId, Team, DateOfJoin, IsActive, IsBlocked, IsApproved, Password,
            CreatedBy, CreatedDate)
    VALUES (@FirstName, @MiddleName, @LastName, @NickName, @DisplayName, @Mobile, @IsAdmin,
            @WorkingLocation, @DOB, @OfficeNumber, @OfficeNumberExt, @DirectNumber, @Email, @EmpId,
            @RoleId, @GroupId, @ReportingToId, @Team, @DateOfJoin, @IsActive, @IsBlocked,
            @IsApproved, @Password, @CreatedBy, GETDATE());
    SET @UserId = SCOPE_IDENTITY();
END
GO

CREATE PROCEDURE dbo.UsersUpdate
    @UserId int OUTPUT,
    @FirstName nvarchar(256),
    @MiddleName nvarchar(256),
    @LastName nvarchar(256),
    @NickName nvarchar(256),
    @DisplayName nvarchar(256),
    @Mobile nvarchar(256),
    @IsAdmin bit,
    @WorkingLocation nvarchar(256),
    @DOB datetime,
    @OfficeNumber nvarchar(256),
    @OfficeNumberExt nvarchar(256),
    @DirectNumber nvarchar(256),
    @Email nvarchar(256),
    @EmpId nvarchar(256),
    @RoleId int,
    @GroupId int,
    @ReportingToId int,
    @Team nvarchar(256),
    @DateOfJoin datetime,
    @IsActive bit,
    @IsBlocked bit,
    @IsApproved bit,
    @Password nvarchar(256),
    @ModifiedBy int
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE dbo.Users
    SET FirstName = @FirstName,
        MiddleName = @MiddleName,
        LastName = @LastName,
        NickName = @NickName,
        DisplayName = @DisplayName,
        Mobile = @Mobile,
        IsAdmin = @IsAdmin,
        WorkingLocation = @WorkingLocation,
        DOB = @DOB,
        OfficeNumber = @OfficeNumber,
        OfficeNumberExt = @OfficeNumberExt,
        DirectNumber = @DirectNumber,
        Email = @Email,
        EmpId = @EmpId,
        RoleId = @RoleId,
        GroupId = @GroupId,
        ReportingToId = @ReportingToId,
        Team = @Team,
        DateOfJoin = @DateOfJoin,
        IsActive = @IsActive,
        IsBlocked = @IsBlocked,
        IsApproved = @IsApproved,
        Password = @Password,
        ModifiedBy = @ModifiedBy,
        ModifiedDate = GETDATE()
    WHERE UserId = @UserId;
    IF @@ROWCOUNT = 0
        SET @UserId = 0;
END
GO

CREATE PROCEDURE dbo.UsersDelete
    @UserID int
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM dbo.Users WHERE UserId = @UserID;
END
GO

CREATE PROCEDURE dbo.UsersGetByID
    @UserId int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT * FROM dbo.Users WHERE UserId = @UserId;
END
GO

-- Page @PageIndex (from 1) of @PageSize users, sorted by the column that @SortField names (any
-- other name, or none: UserId), ascending when @Order is 1 and descending when 0, ties by UserId;
-- every column but Password. @TotalRecords is the number of users.
CREATE PROCEDURE dbo.UsersGetDisplayList
    @PageIndex int,
    @PageSize int = 10,
    @SortField nvarchar(256),
    @Order bit,
    @TotalRecords int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT @TotalRecords = COUNT(*) FROM dbo.Users;
    SELECT u.UserId, u.FirstName, u.MiddleName, u.LastName, u.NickName, u.DisplayName, u.Mobile,
            u.IsAdmin, u.WorkingLocation, u.DOB, u.OfficeNumber, u.OfficeNumberExt, u.DirectNumber,
            u.Email, u.EmpId, u.RoleId, u.GroupId, u.ReportingToId, u.Team, u.DateOfJoin,
            u.IsActive, u.IsBlocked, u.IsApproved, u.CreatedBy, u.CreatedDate, u.ModifiedBy,
            u.ModifiedDate
    FROM dbo.Users u
    CROSS APPLY (SELECT CASE @SortField
        WHEN 'FirstName' THEN CAST(u.FirstName AS sql_variant)
        WHEN 'MiddleName' THEN CAST(u.MiddleName AS sql_variant)
        WHEN 'LastName' THEN CAST(u.LastName AS sql_variant)
        WHEN 'NickName' THEN CAST(u.NickName AS sql_variant)
        WHEN 'DisplayName' THEN CAST(u.DisplayName AS sql_variant)
        WHEN 'Mobile' THEN CAST(u.Mobile AS sql_variant)
        WHEN 'IsAdmin' THEN CAST(u.IsAdmin AS sql_variant)
        WHEN 'WorkingLocation' THEN CAST(u.WorkingLocation AS sql_variant)
        WHEN 'DOB' THEN CAST(u.DOB AS sql_variant)
        WHEN 'OfficeNumber' THEN CAST(u.OfficeNumber AS sql_variant)
        WHEN 'OfficeNumberExt' THEN CAST(u.OfficeNumberExt AS sql_variant)
        WHEN 'DirectNumber' THEN CAST(u.DirectNumber AS sql_variant)
        WHEN 'Email' THEN CAST(u.Email AS sql_variant)
        WHEN 'EmpId' THEN CAST(u.EmpId AS sql_variant)
        WHEN 'RoleId' THEN CAST(u.RoleId AS sql_variant)
        WHEN 'GroupId' THEN CAST(u.GroupId AS sql_variant)
        WHEN 'ReportingToId' THEN CAST(u.ReportingToId AS sql_variant)
        WHEN 'Team' THEN CAST(u.Team AS sql_variant)
        WHEN 'DateOfJoin' THEN CAST(u.DateOfJoin AS sql_variant)
        WHEN 'IsActive' THEN CAST(u.IsActive AS sql_variant)
        WHEN 'IsBlocked' THEN CAST(u.IsBlocked AS sql_variant)
        WHEN 'IsApproved' THEN CAST(u.IsApproved AS sql_variant)
        WHEN 'CreatedBy' THEN CAST(u.CreatedBy AS sql_variant)
        WHEN 'CreatedDate' THEN CAST(u.CreatedDate AS sql_variant)
        WHEN 'ModifiedBy' THEN CAST(u.ModifiedBy AS sql_variant)
        WHEN 'ModifiedDate' THEN CAST(u.ModifiedDate AS sql_variant)
        ELSE CAST(u.UserId AS sql_variant) END AS SortKey) s
    ORDER BY
        CASE WHEN @Order = 1 THEN s.SortKey END ASC,
        CASE WHEN @Order = 0 THEN s.SortKey END DESC,
        u.UserId
    OFFSET (@PageIndex - 1) * @PageSize ROWS FETCH NEXT @PageSize ROWS ONLY;
END
GO

CREATE TABLE dbo.AccessControl
(
    AccessId      int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ModuleName    nvarchar(256) NOT NULL,
    RolesId       int NOT NULL,
    ViewRights    nvarchar(256) NULL,
    EditRights    nvarchar(256) NULL,
    AddRights     nvarchar(256) NULL,
    DeleteRights  nvarchar(256) NULL,
    ActionClone   bit NULL,
    ActionExport  bit NULL,
    ActionArchive bit NULL,
    CreatedBy     int NULL,
    CreatedDate   datetime NULL,
    ModifiedBy    int NULL,
    ModifiedDate  datetime NULL
);
GO

CREATE PROCEDURE dbo.AccessControlInsert
    @AccessId int OUTPUT,
    @ModuleName nvarchar(256),
    @RolesId int,
    @ViewRights nvarchar(256),
    @EditRights nvarchar(256),
    @AddRights nvarchar(256),
    @DeleteRights nvarchar(256),
    @ActionClone bit,
    @ActionExport bit,
    @ActionArchive bit,
    @CreatedBy int
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO dbo.AccessControl (ModuleName, RolesId, ViewRights, EditRights, AddRights,
            DeleteRights, ActionClone, ActionExport, ActionArchive, CreatedBy, CreatedDate)
    VALUES (@ModuleName, @RolesId, @ViewRights, @EditRights, @AddRights,
            @DeleteRights, @ActionClone, @ActionExport, @ActionArchive, @CreatedBy, GETDATE());
    SET @AccessId = SCOPE_IDENTITY();
END
GO

-- @AccessId is bigint here, as AccessControlDA sends it on update.
CREATE PROCEDURE dbo.AccessControlUpdate
    @AccessId bigint OUTPUT,
    @ModuleName nvarchar(256),
    @RolesId int,
    @ViewRights nvarchar(256),
    @EditRights nvarchar(256),
    @AddRights nvarchar(256),
    @DeleteRights nvarchar(256),
    @ActionClone bit,
    @ActionExport bit,
    @ActionArchive bit,
    @ModifiedBy int
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE dbo.AccessControl
    SET ModuleName = @ModuleName,
        RolesId = @RolesId,
        ViewRights = @ViewRights,
        EditRights = @EditRights,
        AddRights = @AddRights,
        DeleteRights = @DeleteRights,
        ActionClone = @ActionClone,
        ActionExport = @ActionExport,
        ActionArchive = @ActionArchive,
        ModifiedBy = @ModifiedBy,
        ModifiedDate = GETDATE()
    WHERE AccessId = @AccessId;
    IF @@ROWCOUNT = 0
        SET @AccessId = 0;
END
GO

CREATE PROCEDURE dbo.AccessControlGetByID
    @acID bigint
AS
BEGIN
    SET NOCOUNT ON;
    SELECT * FROM dbo.AccessControl WHERE AccessId = @acID;
END
GO

CREATE PROCEDURE dbo.AccessControlGetList
AS
BEGIN
    SET NOCOUNT ON;
    SELECT * FROM dbo.AccessControl ORDER BY AccessId;
END
GO

CREATE TABLE dbo.PasswordConfiguration
(
    PasswordLength   int NULL,
    FirstLetter      nvarchar(256) NULL,
    PasswordContain  nvarchar(256) NULL,
    MaxAttempt       int NULL,
    PasswordAgeDays  int NULL,
    ExpiryNotifyDays int NULL,
    CreatedBy        int NULL,
    CreatedDate      datetime NULL,
    ModifiedBy       int NULL,
    ModifiedDate     datetime NULL
);
GO

-- There is at most one configuration: @OutResult is 1 when this one is added, 0 when one exists.
CREATE PROCEDURE dbo.PasswordConfigurationInsert
    @OutResult bit OUTPUT,
    @PasswordLength int,
    @FirstLetter nvarchar(256),
    @PasswordContain nvarchar(256),
    @MaxAttempt int,
    @PasswordAgeDays int,
    @ExpiryNotifyDays int,
    @CreatedBy int
AS
BEGIN
    SET NOCOUNT ON;
    IF EXISTS (SELECT 1 FROM dbo.PasswordConfiguration)
        SET @OutResult = 0;
    ELSE
    BEGIN
        INSERT INTO dbo.PasswordConfiguration (PasswordLength, FirstLetter, PasswordContain,
                MaxAttempt, PasswordAgeDays, ExpiryNotifyDays, CreatedBy, CreatedDate)
        VALUES (@PasswordLength, @FirstLetter, @PasswordContain,
                @MaxAttempt, @PasswordAgeDays, @ExpiryNotifyDays, @CreatedBy, GETDATE());
        SET @OutResult = 1;
    END
END
GO

-- @OutResult is 1 when the configuration is changed, 0 when there is none.
CREATE PROCEDURE dbo.PasswordConfigurationUpdate
    @OutResult bit OUTPUT,
    @PasswordLength int,
    @FirstLetter nvarchar(256),
    @PasswordContain nvarchar(256),
    @MaxAttempt int,
    @PasswordAgeDays int,
    @ExpiryNotifyDays int,
    @ModifiedBy int
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE dbo.PasswordConfiguration
    SET PasswordLength = @PasswordLength,
        FirstLetter = @FirstLetter,
        PasswordContain = @PasswordContain,
        MaxAttempt = @MaxAttempt,
        PasswordAgeDays = @PasswordAgeDays,
        ExpiryNotifyDays = @ExpiryNotifyDays,
        ModifiedBy = @ModifiedBy,
        ModifiedDate = GETDATE();
    SET @OutResult = CASE WHEN @@ROWCOUNT > 0 THEN 1 ELSE 0 END;
END
GO

CREATE PROCEDURE dbo.PasswordConfigurationGetDetails
AS
BEGIN
    SET NOCOUNT ON;
    SELECT * FROM dbo.PasswordConfiguration;
END
GO
