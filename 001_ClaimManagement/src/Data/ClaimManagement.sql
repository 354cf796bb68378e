-- Schema and first rows of Data\ClaimManagement.db and Data\ClaimManagementArchive.db, at
-- version 2.0.0.0. DBHelper.CreateDatabase runs it on a missing file.
CREATE TABLE Master_Settings (
    Password VARCHAR(15),
    Path VARCHAR(50),
    SystemDate DATETIME,
    Bill_No INTEGER,
    Photo_Charge SMALLINT,
    Service_Tax SMALLINT,
    STC_No VARCHAR(50),
    Name VARCHAR(150),
    LicenceNo VARCHAR(50),
    RegisteredTo TEXT,
    Licence_Expire_Date DATETIME,
    Qualification VARCHAR(50),
    LetterHeadLeftText TEXT,
    LetterHeadRightText TEXT,
    EmailSMTPServer VARCHAR(50),
    mailFrom VARCHAR(100),
    EmailPort INTEGER,
    EmailUserName VARCHAR(100),
    EmailPassword VARCHAR(100),
    EmailEnableSSL BOOLEAN,
    SystemVersion TEXT,
    BankDetails TEXT
);

CREATE TABLE Master_Insurers (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name VARCHAR(50),
    Address VARCHAR(50),
    EmailID VARCHAR(50)
);

CREATE TABLE Master_Modal (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name VARCHAR(50)
);

CREATE TABLE Master_ClaimType (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Assessment_Type VARCHAR(100) NOT NULL,
    Enabled BOOLEAN
);

CREATE TABLE Master_Claim_Particulars (
    AssessmentType_ID INTEGER NOT NULL,
    head VARCHAR(50),
    Subhead VARCHAR(50),
    Particular VARCHAR(50),
    Is_Heading BOOLEAN NOT NULL DEFAULT 0,
    EnableFilter VARCHAR(50),
    Display_Order INTEGER
);

CREATE TABLE Claim_Details (
    ref_no VARCHAR(50) PRIMARY KEY,
    Claim_Date DATETIME,
    Insurers_Id INTEGER,
    Party VARCHAR(50),
    Party_Address1 VARCHAR(50),
    Party_Address2 VARCHAR(50),
    Party_Address3 VARCHAR(50),
    PolicyNo VARCHAR(60),
    Insurence_Period VARCHAR(30),
    Sum_Insured NUMERIC,
    NatureofAccident TEXT,
    Surveyor_Comments TEXT,
    Damage_Descriptions TEXT,
    Remarks TEXT,
    Salvage NUMERIC,
    Percentage SMALLINT,
    Estimated_Cost NUMERIC,
    Less_Initial_Excess NUMERIC,
    Bill_No INTEGER,
    Bill_Date DATETIME,
    Valuation_Fee NUMERIC(13,2),
    DA_Fee NUMERIC(10,2),
    Conveyance_Fee NUMERIC(10,2),
    Photo_Fee NUMERIC(10,2),
    Service_Tax_Fee NUMERIC(10,2),
    Tax_Rate NUMERIC(10,2),
    Photo_Rate NUMERIC(10,2),
    Photo_Count INTEGER,
    Conveyance_Rate NUMERIC(10,2),
    Conveyance_Type INTEGER,
    ClaimType INTEGER,
    ModalID INTEGER,
    Conveyance_Comment TEXT
);

-- The Guid of a line is a plain column: a copied survey's lines keep theirs.
CREATE TABLE Valuation_Details (
    Guid VARCHAR(32),
    ref_no VARCHAR(50),
    Details VARCHAR(50),
    Qty SMALLINT,
    Claimed_Amount NUMERIC,
    Recommented1_Amount NUMERIC,
    Recommented2_Amount NUMERIC,
    Nil_Deprn_Amount NUMERIC,
    Disallow_Amount NUMERIC,
    LastUpdate DATETIME,
    Recommented3_Amount NUMERIC
);

CREATE TABLE Valuation_Labours (
    Guid VARCHAR(32),
    ref_no VARCHAR(50),
    Details TEXT,
    Claimed_Amount NUMERIC,
    Recommended_Amount NUMERIC,
    Disallow_Amount NUMERIC,
    LastUpdate DATETIME
);

CREATE TABLE Valuation_Particulars (
    Guid VARCHAR(32),
    ref_no VARCHAR(50),
    Head VARCHAR(50),
    Subhead VARCHAR(50),
    Particular TEXT,
    Is_Heading BOOLEAN,
    Display_Order INTEGER
);

CREATE TABLE Valuation_Photo (
    Guid VARCHAR(32),
    ref_no VARCHAR(50),
    Name TEXT,
    Path TEXT
);

INSERT INTO Master_Settings (Password, Path, Bill_No, Photo_Charge, Service_Tax, STC_No, Name,
    Qualification, EmailSMTPServer, mailFrom, EmailPort, EmailUserName, EmailPassword,
    EmailEnableSSL, SystemVersion)
VALUES ('admin', 'C:\Backup', 0, 15, 18, 'STC0001', 'Sample Surveyors',
    'B.E. (Mech), Surveyor', 'localhost', 'surveyor@localhost', 25, '', '', 0, '2.0.0.0');

INSERT INTO Master_ClaimType (ID, Assessment_Type, Enabled) VALUES (1, 'Motor Own Damage', 1);
INSERT INTO Master_ClaimType (ID, Assessment_Type, Enabled) VALUES (2, 'Motor Total Loss', 1);

INSERT INTO Master_Claim_Particulars (AssessmentType_ID, head, Subhead, Particular, Is_Heading, Display_Order) VALUES
    (1, 'Vehicle', NULL, NULL, 1, 1),
    (1, 'Vehicle', 'Registration No', NULL, 0, 2),
    (1, 'Vehicle', 'Chassis No', NULL, 0, 3),
    (1, 'Vehicle', 'Engine No', NULL, 0, 4),
    (1, 'Driver', 'Driving Licence No', NULL, 0, 5),
    (1, 'Accident', 'Date and Place', NULL, 0, 6),
    (2, 'Vehicle', 'Registration No', NULL, 0, 1),
    (2, 'Vehicle', 'Pre-accident Value', NULL, 0, 2),
    (2, 'Salvage', 'Salvage Value', NULL, 0, 3);
