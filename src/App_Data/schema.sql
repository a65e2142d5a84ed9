-- Case-fee database (SQLite). Keys of 1 or less mean "none" to the code, so every table's keys
-- start above 100 (see the sqlite_sequence rows at the end).

-- Users of the sign-in stand-in, their supervisor flag and access rights ("A/B/C" paths).
CREATE TABLE AppUser (
    UserName      TEXT PRIMARY KEY,
    Password      TEXT NOT NULL,
    FullName      TEXT NOT NULL DEFAULT '',
    IsSupervisor  INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE UserRight (
    UserName   TEXT NOT NULL REFERENCES AppUser(UserName),
    RightPath  TEXT NOT NULL,
    PRIMARY KEY (UserName, RightPath)
);

CREATE TABLE CaseType (
    CaseTypeKey  INTEGER PRIMARY KEY AUTOINCREMENT,
    CaseType     TEXT NOT NULL
);

-- The application behind a case: its billing account (0 = none) and bill type.
CREATE TABLE Application (
    ApplicationKey  INTEGER PRIMARY KEY AUTOINCREMENT,
    Account         INTEGER NOT NULL DEFAULT 0,
    BillTypeKey     INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE "Case" (
    CaseKey               INTEGER PRIMARY KEY AUTOINCREMENT,
    CaseNumber            TEXT NOT NULL UNIQUE,
    CaseTypeKey           INTEGER NOT NULL REFERENCES CaseType(CaseTypeKey),
    StatusCode            TEXT NOT NULL,
    ApplicationKey        INTEGER NOT NULL REFERENCES Application(ApplicationKey),
    Description           TEXT NOT NULL DEFAULT '',
    LastActivityDateTime  DATETIME
);

CREATE TABLE Contact (
    ContactKey    INTEGER PRIMARY KEY AUTOINCREMENT,
    FirstName     TEXT NOT NULL DEFAULT '',
    MiddleName    TEXT NOT NULL DEFAULT '',
    LastName      TEXT NOT NULL DEFAULT '',
    AddressLine1  TEXT NOT NULL DEFAULT '',
    AddressLine2  TEXT NOT NULL DEFAULT '',
    City          TEXT NOT NULL DEFAULT '',
    State         TEXT NOT NULL DEFAULT '',
    PostalCode    TEXT NOT NULL DEFAULT ''
);

CREATE TABLE CaseContact (
    CaseContactKey       INTEGER PRIMARY KEY AUTOINCREMENT,
    CaseKey              INTEGER NOT NULL REFERENCES "Case"(CaseKey),
    ContactKey           INTEGER NOT NULL REFERENCES Contact(ContactKey),
    ContactType          TEXT NOT NULL DEFAULT '',
    IsPrimaryApplicant   INTEGER NOT NULL DEFAULT 0,
    IsRespAccountHolder  INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE FeeGroup (
    Code         TEXT PRIMARY KEY,
    Description  TEXT NOT NULL DEFAULT ''
);

-- The fee-type library: a type belongs to one group and one case type.
CREATE TABLE FeeType (
    FeeTypeKey           INTEGER PRIMARY KEY AUTOINCREMENT,
    FeeCode              TEXT NOT NULL,
    FeeDescription       TEXT NOT NULL,
    FeeGroupCode         TEXT NOT NULL REFERENCES FeeGroup(Code),
    CaseTypeKey          INTEGER NOT NULL REFERENCES CaseType(CaseTypeKey),
    Value                DECIMAL NOT NULL DEFAULT 0,
    Quantity             REAL NOT NULL DEFAULT 1,
    UseMinimumFeeAmount  INTEGER NOT NULL DEFAULT 0,
    MinimumFeeAmount     DECIMAL NOT NULL DEFAULT 0,
    UseMaximumFeeAmount  INTEGER NOT NULL DEFAULT 0,
    MaximumFeeAmount     DECIMAL NOT NULL DEFAULT 0,
    IsWaivable           INTEGER NOT NULL DEFAULT 1,
    IsRefundable         INTEGER NOT NULL DEFAULT 1,
    FeeClass             TEXT NOT NULL DEFAULT 'Fee',
    IsAtCost             INTEGER NOT NULL DEFAULT 0,
    IsDeposit            INTEGER NOT NULL DEFAULT 0,
    BudgetNumber         TEXT NOT NULL DEFAULT ''
);

-- A fee charged on an application; what is owed on it is summed from FeeTransaction.
CREATE TABLE Fee (
    ApplicationFeeKey      INTEGER PRIMARY KEY AUTOINCREMENT,
    ApplicationKey         INTEGER NOT NULL REFERENCES Application(ApplicationKey),
    FeeTypeKey             INTEGER NOT NULL REFERENCES FeeType(FeeTypeKey),
    Value                  DECIMAL NOT NULL DEFAULT 0,
    Quantity               REAL NOT NULL DEFAULT 1,
    TotalAmount            DECIMAL NOT NULL DEFAULT 0,
    IsWaived               INTEGER NOT NULL DEFAULT 0,
    IsHiddenInApplication  INTEGER NOT NULL DEFAULT 0,
    IsBillLiened           INTEGER NOT NULL DEFAULT 0,
    Comments               TEXT NOT NULL DEFAULT '',
    CreatedDateTime        DATETIME
);

-- A payment: Awaiting (confirmation), Paid (confirmed), Voided or Reversed.
CREATE TABLE FeePayment (
    PaymentKey              INTEGER PRIMARY KEY AUTOINCREMENT,
    ApplicationKey          INTEGER NOT NULL REFERENCES Application(ApplicationKey),
    CaseContactKey          INTEGER NOT NULL DEFAULT 0,
    ContactKey              INTEGER NOT NULL DEFAULT 0,
    PaymentMethod           TEXT NOT NULL,
    PaymentAmount           DECIMAL NOT NULL,
    AmountConfirmed         DECIMAL NOT NULL DEFAULT 0,
    PaymentDateTime         DATETIME,
    Status                  TEXT NOT NULL DEFAULT 'Awaiting',
    CardType                TEXT NOT NULL DEFAULT '',
    CardNumber              TEXT NOT NULL DEFAULT '',
    CardholderName          TEXT NOT NULL DEFAULT '',
    CardBank                TEXT NOT NULL DEFAULT '',
    CardAuthorization       TEXT NOT NULL DEFAULT '',
    CardExpirationDate      DATETIME,
    CheckNumber             TEXT NOT NULL DEFAULT '',
    CheckIssuingBank        TEXT NOT NULL DEFAULT '',
    CheckAccountholderName  TEXT NOT NULL DEFAULT '',
    CheckwriterID           TEXT NOT NULL DEFAULT '',
    EscrowAccountNumber     TEXT NOT NULL DEFAULT '',
    TakenBy                 TEXT NOT NULL DEFAULT '',
    Comments                TEXT NOT NULL DEFAULT ''
);

-- The one ledger. Ledger 'Fee' rows sum to a fee's balance (charges positive, payments,
-- waivers and discounts negative, refunds positive); 'Credit' rows sum to the application's
-- overpayment credit (negative); 'Deposit' rows sum to what is on a deposit fee (positive).
CREATE TABLE FeeTransaction (
    TransactionNumber    INTEGER PRIMARY KEY AUTOINCREMENT,
    ApplicationKey       INTEGER NOT NULL REFERENCES Application(ApplicationKey),
    ApplicationFeeKey    INTEGER REFERENCES Fee(ApplicationFeeKey),
    PaymentKey           INTEGER REFERENCES FeePayment(PaymentKey),
    Ledger               TEXT NOT NULL,
    TransactionType      TEXT NOT NULL,
    Amount               DECIMAL NOT NULL,
    TransactionDateTime  DATETIME NOT NULL,
    BudgetNumber         TEXT NOT NULL DEFAULT '',
    AdjustmentReason     TEXT NOT NULL DEFAULT '',
    Authorization        TEXT NOT NULL DEFAULT '',
    Comments             TEXT NOT NULL DEFAULT '',
    Supervisor           TEXT NOT NULL DEFAULT '',
    UserName             TEXT NOT NULL DEFAULT ''
);

-- Money paid back to a contact out of overpayment credit.
CREATE TABLE RefundTransaction (
    RefundTransactionNumber  INTEGER PRIMARY KEY AUTOINCREMENT,
    ApplicationKey           INTEGER NOT NULL REFERENCES Application(ApplicationKey),
    CaseContactKey           INTEGER NOT NULL,
    ContactKey               INTEGER NOT NULL,
    RefundAmount             DECIMAL NOT NULL,
    TransactionDateTime      DATETIME NOT NULL,
    TransactionNumber        INTEGER REFERENCES FeeTransaction(TransactionNumber),
    Supervisor               TEXT NOT NULL DEFAULT ''
);

-- Escrow accounts of the escrow stand-in; AccountHolder is a ContactKey.
CREATE TABLE EscrowAccount (
    AccountNumber          TEXT PRIMARY KEY,
    AccountHolder          INTEGER NOT NULL REFERENCES Contact(ContactKey),
    AccountStatus          TEXT NOT NULL DEFAULT 'Active',
    AccountBalance         DECIMAL NOT NULL DEFAULT 0,
    MinimumAccountBalance  DECIMAL NOT NULL DEFAULT 0
);

INSERT INTO sqlite_sequence (name, seq) VALUES
    ('CaseType', 100), ('Application', 100), ('Case', 100), ('Contact', 100), ('CaseContact', 100),
    ('FeeType', 100), ('Fee', 100), ('FeePayment', 100), ('FeeTransaction', 100), ('RefundTransaction', 100);
