-- Sample data: three cases whose fees, payments, credit, deposits and contacts give every job
-- something to do; a clerk (the current user, password "clerk") and a supervisor (password
-- "super123").

INSERT INTO AppUser (UserName, Password, FullName, IsSupervisor) VALUES
    ('clerk', 'clerk', 'Chris Clerk', 0),
    ('super', 'super123', 'Sam Supervisor', 1);

INSERT INTO CaseType (CaseTypeKey, CaseType) VALUES (2, 'Property Maintenance'), (3, 'Zoning');
INSERT INTO Application (ApplicationKey, Account, BillTypeKey) VALUES (2, 0, 0), (3, 0, 0), (4, 0, 0);

INSERT INTO "Case" (CaseKey, CaseNumber, CaseTypeKey, StatusCode, ApplicationKey, Description, LastActivityDateTime) VALUES
    (2, 'CE-2026-0001', 2, 'OPEN', 2, 'Overgrown lot, 12 Elm Street', '2026-11-02 09:00:00'),
    (3, 'CE-2026-0002', 3, 'OPEN', 3, 'Unpermitted addition, 40 Main Street', '2026-11-03 09:00:00'),
    (4, 'CE-2026-0003', 2, 'HEARING', 4, 'Unsafe fence, 7 Birch Lane', '2026-11-04 09:00:00');

INSERT INTO Contact (ContactKey, FirstName, MiddleName, LastName, AddressLine1, AddressLine2, City, State, PostalCode) VALUES
    (2, 'Ann', 'M', 'Lee', '12 Elm Street', 'Apt 4', 'Springfield', 'IL', '62701'),
    (3, 'Robert', '', 'Stone', '88 Oak Avenue', '', 'Springfield', 'IL', '62702'),
    (4, 'Carla', '', 'Diaz', '40 Main Street', '', 'Shelbyville', 'IL', '62565'),
    (5, 'Dan', 'J', 'Wu', '9 Court Square', 'Suite 200', 'Shelbyville', 'IL', '62565'),
    (6, 'Eve', '', 'Adams', '7 Birch Lane', '', 'Springfield', 'IL', '62704');

INSERT INTO CaseContact (CaseContactKey, CaseKey, ContactKey, ContactType, IsPrimaryApplicant, IsRespAccountHolder) VALUES
    (2, 2, 2, 'Applicant', 1, 0),
    (3, 2, 3, 'Owner', 0, 1),
    (4, 3, 4, 'Applicant', 1, 1),
    (5, 3, 5, 'Agent', 0, 0),
    (6, 4, 6, 'Owner', 1, 1);

INSERT INTO FeeGroup (Code, Description) VALUES
    ('INSP', 'Inspections'), ('ADMIN', 'Administrative'), ('PEN', 'Penalties'), ('DEP', 'Deposits');

INSERT INTO FeeType (FeeTypeKey, FeeCode, FeeDescription, FeeGroupCode, CaseTypeKey, Value, Quantity,
    UseMinimumFeeAmount, MinimumFeeAmount, UseMaximumFeeAmount, MaximumFeeAmount,
    IsWaivable, IsRefundable, FeeClass, IsAtCost, IsDeposit, BudgetNumber) VALUES
    (2,  'INSP-01', 'Inspection Fee',       'INSP',  2, 150, 1, 0, 0,   0, 0,   1, 1, 'Fee',     0, 0, '100-4410'),
    (3,  'INSP-02', 'Reinspection Fee',     'INSP',  2, 75,  1, 1, 100, 1, 300, 1, 1, 'Fee',     0, 0, '100-4410'),
    (4,  'ADM-01',  'Administrative Fee',   'ADMIN', 2, 50,  1, 0, 0,   0, 0,   1, 1, 'Fee',     0, 0, '100-4420'),
    (5,  'PRM-01',  'Permit Fee',           'ADMIN', 2, 200, 1, 0, 0,   0, 0,   1, 1, 'Fee',     0, 0, '100-4420'),
    (6,  'CIT-01',  'Citation Fee',         'PEN',   2, 100, 1, 0, 0,   0, 0,   0, 0, 'Penalty', 0, 0, '100-4430'),
    (7,  'DSC-01',  'Hardship Discount',    'ADMIN', 2, -25, 1, 0, 0,   0, 0,   0, 0, 'Fee',     0, 0, '100-4420'),
    (8,  'ABT-01',  'Board-up (at cost)',   'INSP',  2, 300, 1, 0, 0,   0, 0,   0, 1, 'Fee',     1, 0, '100-4440'),
    (9,  'DEP-01',  'Abatement Deposit',    'DEP',   2, 500, 1, 0, 0,   0, 0,   0, 1, 'Fee',     0, 1, '200-2210'),
    (10, 'ZON-01',  'Zoning Review Fee',    'ADMIN', 3, 120, 1, 0, 0,   0, 0,   1, 1, 'Fee',     0, 0, '100-4450'),
    (11, 'ZON-02',  'Variance Fee',         'ADMIN', 3, 300, 1, 0, 0,   0, 0,   1, 0, 'Fee',     0, 0, '100-4450'),
    (12, 'DEP-02',  'Cleanup Deposit',      'DEP',   3, 250, 1, 0, 0,   0, 0,   0, 1, 'Fee',     0, 1, '200-2210'),
    (13, 'DEP-03',  'Demolition Deposit',   'DEP',   3, 400, 1, 0, 0,   0, 0,   0, 1, 'Fee',     0, 1, '200-2210'),
    (14, 'INSP-03', 'Site Visit Fee',       'INSP',  3, 60,  1, 1, 40,  1, 240, 1, 1, 'Fee',     0, 0, '100-4410'),
    (15, 'LATE-01', 'Late Payment Penalty', 'PEN',   3, 35,  1, 0, 0,   0, 0,   1, 0, 'Penalty', 0, 0, '100-4430');

INSERT INTO Fee (ApplicationFeeKey, ApplicationKey, FeeTypeKey, Value, Quantity, TotalAmount, IsWaived, IsHiddenInApplication, IsBillLiened, Comments, CreatedDateTime) VALUES
    (10, 2, 2, 150, 1, 150, 0, 0, 0, '', '2026-11-02 09:00:00'),
    (11, 2, 3, 75,  2, 150, 0, 0, 0, 'Two reinspections', '2026-11-02 09:00:00'),
    (12, 2, 4, 50,  1, 50,  0, 0, 0, '', '2026-11-02 09:00:00'),
    (13, 2, 5, 200, 1, 200, 0, 0, 0, '', '2026-11-02 09:00:00'),
    (14, 2, 6, 100, 1, 100, 0, 0, 0, '', '2026-11-02 09:00:00'),
    (15, 2, 7, -25, 1, -25, 0, 0, 0, 'Hardship approved', '2026-11-02 09:00:00'),
    (16, 2, 8, 300, 1, 300, 0, 0, 0, '', '2026-11-02 09:00:00'),
    (17, 2, 9, 500, 1, 500, 0, 0, 0, '', '2026-11-02 09:00:00'),
    (20, 3, 10, 120, 1, 120, 0, 0, 0, '', '2026-11-03 09:00:00'),
    (21, 3, 14, 60,  1, 60,  0, 0, 0, '', '2026-11-03 09:00:00'),
    (22, 3, 11, 300, 1, 300, 0, 0, 0, '', '2026-11-03 09:00:00'),
    (23, 3, 12, 250, 1, 250, 0, 0, 0, '', '2026-11-03 09:00:00'),
    (24, 3, 13, 400, 1, 400, 0, 0, 0, '', '2026-11-03 09:00:00'),
    (30, 4, 2, 150, 1, 150, 0, 0, 0, '', '2026-11-04 09:00:00'),
    (31, 4, 4, 50,  1, 50,  0, 0, 0, '', '2026-11-04 09:00:00'),
    (32, 4, 3, 75,  1, 100, 0, 0, 0, 'Minimum applied', '2026-11-04 09:00:00');

INSERT INTO FeePayment (PaymentKey, ApplicationKey, CaseContactKey, ContactKey, PaymentMethod, PaymentAmount, AmountConfirmed, PaymentDateTime, Status,
    CardType, CardNumber, CardholderName, CardBank, CardAuthorization, CardExpirationDate, CheckNumber, CheckIssuingBank, CheckAccountholderName, CheckwriterID, TakenBy) VALUES
    (20, 2, 2, 2, 'Cash',   200, 0,   '2026-11-05 10:00:00', 'Awaiting', '', '', '', '', '', NULL, '', '', '', '', 'clerk'),
    (21, 2, 2, 2, 'Check',  140, 140, '2026-11-05 11:00:00', 'Paid',     '', '', '', '', '', NULL, '1042', 'First State Bank', 'Ann M Lee', 'IL-D123', 'clerk'),
    (22, 2, 3, 3, 'Cash',   500, 500, '2026-11-05 12:00:00', 'Paid',     '', '', '', '', '', NULL, '', '', '', '', 'clerk'),
    (23, 3, 4, 4, 'Credit', 300, 300, '2026-11-06 10:00:00', 'Paid',     'VISA', '4111111111111111', 'Carla Diaz', 'Shelby Savings', 'A77120', '2028-06-30', '', '', '', '', 'clerk'),
    (24, 3, 5, 5, 'Check',  710, 710, '2026-11-06 11:00:00', 'Paid',     '', '', '', '', '', NULL, '2210', 'Shelby Savings', 'Dan J Wu', 'IL-W889', 'clerk'),
    (25, 4, 6, 6, 'Cash',   125, 0,   '2026-11-07 10:00:00', 'Awaiting', '', '', '', '', '', NULL, '', '', '', '', 'clerk');

INSERT INTO FeeTransaction (ApplicationKey, ApplicationFeeKey, PaymentKey, Ledger, TransactionType, Amount, TransactionDateTime, BudgetNumber) VALUES
    (2, 10, NULL, 'Fee', 'Charge', 150, '2026-11-02 09:00:00', '100-4410'),
    (2, 11, NULL, 'Fee', 'Charge', 150, '2026-11-02 09:00:00', '100-4410'),
    (2, 12, NULL, 'Fee', 'Charge', 50,  '2026-11-02 09:00:00', '100-4420'),
    (2, 13, NULL, 'Fee', 'Charge', 200, '2026-11-02 09:00:00', '100-4420'),
    (2, 14, NULL, 'Fee', 'Charge', 100, '2026-11-02 09:00:00', '100-4430'),
    (2, 15, NULL, 'Fee', 'Charge', -25, '2026-11-02 09:00:00', '100-4420'),
    (2, 16, NULL, 'Fee', 'Charge', 300, '2026-11-02 09:00:00', '100-4440'),
    (2, 17, NULL, 'Fee', 'Charge', 500, '2026-11-02 09:00:00', '200-2210'),
    (2, 13, 20, 'Fee', 'Payment', -200, '2026-11-05 10:00:00', '100-4420'),
    (2, 14, 21, 'Fee', 'Payment', -100, '2026-11-05 11:00:00', '100-4430'),
    (2, NULL, 21, 'Credit', 'Overpayment', -40, '2026-11-05 11:00:00', ''),
    (2, 17, 22, 'Fee', 'Payment', -500, '2026-11-05 12:00:00', '200-2210'),
    (2, 17, 22, 'Deposit', 'Deposit', 500, '2026-11-05 12:00:00', '200-2210'),
    (3, 20, NULL, 'Fee', 'Charge', 120, '2026-11-03 09:00:00', '100-4450'),
    (3, 21, NULL, 'Fee', 'Charge', 60,  '2026-11-03 09:00:00', '100-4410'),
    (3, 22, NULL, 'Fee', 'Charge', 300, '2026-11-03 09:00:00', '100-4450'),
    (3, 23, NULL, 'Fee', 'Charge', 250, '2026-11-03 09:00:00', '200-2210'),
    (3, 24, NULL, 'Fee', 'Charge', 400, '2026-11-03 09:00:00', '200-2210'),
    (3, 22, 23, 'Fee', 'Payment', -300, '2026-11-06 10:00:00', '100-4450'),
    (3, 23, 24, 'Fee', 'Payment', -250, '2026-11-06 11:00:00', '200-2210'),
    (3, 24, 24, 'Fee', 'Payment', -400, '2026-11-06 11:00:00', '200-2210'),
    (3, NULL, 24, 'Credit', 'Overpayment', -60, '2026-11-06 11:00:00', ''),
    (3, 23, 24, 'Deposit', 'Deposit', 250, '2026-11-06 11:00:00', '200-2210'),
    (3, 24, 24, 'Deposit', 'Deposit', 400, '2026-11-06 11:00:00', '200-2210'),
    (4, 30, NULL, 'Fee', 'Charge', 150, '2026-11-04 09:00:00', '100-4410'),
    (4, 31, NULL, 'Fee', 'Charge', 50,  '2026-11-04 09:00:00', '100-4420'),
    (4, 32, NULL, 'Fee', 'Charge', 100, '2026-11-04 09:00:00', '100-4410'),
    (4, 32, 25, 'Fee', 'Payment', -100, '2026-11-07 10:00:00', '100-4410'),
    (4, NULL, 25, 'Credit', 'Overpayment', -25, '2026-11-07 10:00:00', '');

INSERT INTO EscrowAccount (AccountNumber, AccountHolder, AccountStatus, AccountBalance, MinimumAccountBalance) VALUES
    ('ESC-1001', 2, 'Active', 1000, 100),
    ('ESC-1002', 3, 'Inactive', 50, 0),
    ('ESC-2001', 4, 'Active', 150, 50);

-- The clerk may hide, waive and adjust fees on both case types and all three statuses, except
-- adjusting the Administrative Fee; the supervisor may approve escrow payments over the balance.
INSERT INTO UserRight (UserName, RightPath)
    SELECT 'clerk', 'CDR/Code Enforcement/Case Types/' || ct.CaseType || '/Case/View Case/View Fees/' || r.Name
    FROM CaseType ct, (SELECT 'Hide Fees' AS Name UNION SELECT 'Waive Fees') r;
INSERT INTO UserRight (UserName, RightPath)
    SELECT 'clerk', 'CDR/Code Enforcement/Status Codes/Case/View Case/View Fees/' || r.Name || '/Status/' || s.Code
    FROM (SELECT 'Hide Fees' AS Name UNION SELECT 'Waive Fees') r, (SELECT 'OPEN' AS Code UNION SELECT 'HEARING' UNION SELECT 'CLOSED') s;
INSERT INTO UserRight (UserName, RightPath)
    SELECT 'clerk', 'CDR/Code Enforcement/Case Types/' || ct.CaseType || '/Fee/' || ft.FeeCode || ' - ' || ft.FeeDescription || '/Adjust Fees'
    FROM FeeType ft JOIN CaseType ct ON ct.CaseTypeKey = ft.CaseTypeKey WHERE ft.FeeCode <> 'ADM-01';
INSERT INTO UserRight (UserName, RightPath)
    SELECT 'clerk', 'CDR/Code Enforcement/Status Codes/Fee/Adjust Fees/Status/' || s.Code
    FROM (SELECT 'OPEN' AS Code UNION SELECT 'HEARING' UNION SELECT 'CLOSED') s;
INSERT INTO UserRight (UserName, RightPath) VALUES
    ('super', 'CDR/Code Enforcement/Supervisor Approval/Fee Escrow NSF Override');
