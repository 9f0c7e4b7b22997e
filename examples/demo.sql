-- Demo data for the README's commands (apply to a fresh database: scripts/db.sh reset).
-- Bank 1 has the MoMo hosts of the seed. Amounts are in piasters of currency 818.
INSERT INTO "MomoPayAccount" ("Id", "MomoPayMobileNumber", "IsMaster", "EnableMomoQRGenerator", "AllowTransferCommissionAmount") VALUES
    (1, '256771000001', false, true, false),
    (2, '256771000010', false, false, false),
    (3, '256779999999', true, false, false),
    (4, '256778888881', false, false, true);

INSERT INTO "Merchant" ("MerchantRefId", "MerchantId", "MerchantName", "BankId", "CategoryCodeId", "MomoPayAccountId", "IsMoMoPay", "IsBankCommissionMerchant", "MobileNumber", "CountryId") VALUES
    (1, 100200300, 'Nile Grocer', 1, 5411, 1, true, false, '249912345678', 2),
    (2, 100200301, 'Blue Bakery', 1, 5411, 2, true, false, '249912345679', 2),
    (3, 100200302, 'Master Store', 1, 5411, 3, true, false, NULL, 2),
    (4, 100200303, 'Card Only Shop', 1, 5411, NULL, false, false, NULL, 2),
    (5, 100200399, 'Bank Commission', 1, NULL, 4, true, true, NULL, 2);

INSERT INTO "Terminal" ("NodeId", "TerminalId", "MerchantRefId", "IsDefault", "IsDigitalQR") VALUES
    (1, 10000001, 1, true, true), (2, 10000002, 2, true, false), (3, 10000003, 3, true, false),
    (4, 10000004, 4, true, false), (5, 10000005, 5, true, false);

INSERT INTO "GroupCategoryCode" ("BankId", "CategoryCodeId", "AutoSettlementDays") VALUES (1, 5411, 3);

INSERT INTO "Transaction" ("ID", "MerchantRefId", "TerminalNodeId", "Amount", "CurrencyId", "URN", "DateTime") VALUES
    (1, 1, 1, 10000, 818, 'URN-0001', now()), (2, 2, 2, 8000, 818, 'URN-0002', now());

INSERT INTO "AMSTransactions" ("TxnId", "Amount", "NetAmount", "MerchantRefID", "CreateDateTime", "UpdateDateTime") VALUES
    (1, 10000, 9500, 1, now(), now()), (2, 8000, 7600, 2, now(), now());

INSERT INTO "MomoPayTransferAfterDeliveryStatus" ("TransactionId", "MerchantRefId", "NetAmount") VALUES (1, 1, 9500), (2, 2, 7600);

INSERT INTO "MomoPaySettelmentAfterDelivery" ("TransactionId", "MerchantRefId", "DeliveryAmount", "LogisticFeesAmount", "LogisticMobileNumber") VALUES
    (1, 1, 9500, 300, '256772000002'), (2, 2, 7600, 200, '256772000002');

INSERT INTO "MomoPayTransactionCommission" ("TransactionId", "CommissionAmount") VALUES (1, 200);

INSERT INTO "MomoPayRefundTxnDetails" ("MasterTransactionId", "TransactionId", "MerchantRefId", "TerminalNodeId", "Stage", "Status", "Reason", "DateTime", "TransactionAmount") VALUES
    (1, 1, 1, 1, 1, 1, 'Customer refund', now(), 2500), (1, 1, 1, 1, 8, 3, 'R2P Merchant to OVA', now(), 2500);

-- Back office: user 1 makes batches of merchant 1, user 2 checks them. Batch 1 settles AMS
-- transactions 11 and 12; batch 2 suspects AMS transaction 13 of merchant 2.
INSERT INTO "UserProfile" ("UserId", "UserName", "MerchantRefId") VALUES (1, 'maker', 1), (2, 'checker', NULL);
INSERT INTO "AMSTransactions" ("AMSTransactionId", "TxnId", "Amount", "NetAmount", "MerchantRefID", "CreateDateTime", "UpdateDateTime") VALUES
    (11, 11, 3000, 2900, 1, now(), now()), (12, 12, 2000, 1900, 1, now(), now()), (13, 13, 4000, 3800, 2, now(), now());
INSERT INTO "ApprovalBatch" ("ID", "Status", "IsSettle", "MakerId") VALUES (1, 1, true, 1), (2, 1, false, 1);
INSERT INTO "ApprovalBatchDetail" ("BatchId", "AMSTransactionId", "StatusId") VALUES (1, 11, 1), (1, 12, 1), (2, 13, 1);
INSERT INTO "AggAMSTransactions" ("BatchId", "MerchantRefId", "Amount") VALUES (1, 1, 4800), (2, 2, 3800);
INSERT INTO "AMSBalance" ("MerchantRefId", "Balance") VALUES (1, 0), (2, 0);
INSERT INTO "ShadowBalance" ("MerchantRefId", "CurrentBalance") VALUES (1, 0), (2, 0);

SELECT setval(pg_get_serial_sequence('"AMSTransactions"', 'AMSTransactionId'), 100), setval(pg_get_serial_sequence('"ApprovalBatch"', 'ID'), 100),
    setval(pg_get_serial_sequence('"UserProfile"', 'UserId'), 100);
SELECT setval(pg_get_serial_sequence('"MomoPayAccount"', 'Id'), 100), setval(pg_get_serial_sequence('"Merchant"', 'MerchantRefId'), 100),
    setval(pg_get_serial_sequence('"Transaction"', 'ID'), 100);
