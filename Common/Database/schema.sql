-- Tables of the SOLRANEX database (PostgreSQL): one per entity of Common.DbPropertyLayer, with
-- the entity's name and its properties as quoted PascalCase columns.

CREATE TABLE "ConfParameter" (
    "Id" serial PRIMARY KEY,
    "Name" varchar(200) NOT NULL,
    "Value" text,
    "BankId" bigint
);

CREATE TABLE "MessageLog" (
    "Id" bigserial PRIMARY KEY,
    "Message" text,
    "Category" int NOT NULL,
    "CreatedAt" timestamp NOT NULL
);

CREATE TABLE "Currency" (
    "Id" int PRIMARY KEY,
    "Describtion" varchar(3) NOT NULL,
    "DecimalPlace" int NOT NULL
);

CREATE TABLE "State" (
    "Id" serial PRIMARY KEY,
    "Name" varchar(100) NOT NULL
);

CREATE TABLE "Country" (
    "Id" serial PRIMARY KEY,
    "Iso" varchar(3) NOT NULL
);

CREATE TABLE "TransactionResponse" (
    "Code" int PRIMARY KEY,
    "Description" varchar(200) NOT NULL
);

CREATE TABLE "InventoryTerminal" (
    "NodeId" int PRIMARY KEY,
    "SerialNumber" varchar(50) NOT NULL
);

CREATE TABLE "Merchant" (
    "MerchantRefId" bigserial PRIMARY KEY,
    "MerchantId" numeric,
    "MerchantName" text,
    "ContactPersonPhone" text,
    "Address1" text,
    "StateId" int,
    "CountryId" int,
    "CategoryCodeId" int,
    "MerchantAcqIdForSupportServices" bigint,
    "Enforce3DSecure" boolean NOT NULL DEFAULT false,
    "IsAuthCaptureMPGS" boolean NOT NULL DEFAULT false,
    "BankId" bigint,
    "MomoPayAccountId" bigint,
    "IsMoMoPay" boolean NOT NULL DEFAULT false,
    "IsBankCommissionMerchant" boolean NOT NULL DEFAULT false,
    "MobileNumber" text
);

CREATE TABLE "Terminal" (
    "NodeId" int PRIMARY KEY,
    "TerminalId" numeric,
    "MerchantRefId" bigint,
    "IsDefault" boolean NOT NULL DEFAULT false,
    "IsDigitalQR" boolean NOT NULL DEFAULT false
);

CREATE TABLE "Transaction" (
    "ID" bigserial PRIMARY KEY,
    "MerchantRefId" bigint,
    "TerminalNodeId" int,
    "Amount" bigint,
    "CurrencyId" int,
    "URN" text,
    "HostId" int,
    "ExternalReferenceId" text,
    "IsSettled" boolean NOT NULL DEFAULT false,
    "DateTime" timestamp
);

CREATE TABLE "AMSTransactions" (
    "AMSTransactionId" bigserial PRIMARY KEY,
    "TxnId" bigint,
    "TransactionTypeId" int,
    "Amount" bigint,
    "CRDRType" int,
    "MDRCalcValue" bigint,
    "ConvFees" bigint,
    "Tips" bigint,
    "AcqFees" bigint,
    "NetAmount" bigint,
    "CreateDateTime" timestamp,
    "UpdateDateTime" timestamp,
    "ConsumerAmount" bigint,
    "MerchantRefID" bigint,
    "IsSettled" boolean NOT NULL DEFAULT false,
    "IsWithdrawal" boolean NOT NULL DEFAULT false,
    "IsSuspect" boolean NOT NULL DEFAULT false,
    "ExternalReferenceId" text,
    "BatchId" bigint,
    "SuspectDate" timestamp
);

CREATE TABLE "MomoPayAccount" (
    "Id" bigserial PRIMARY KEY,
    "MomoPayMobileNumber" text,
    "IsMaster" boolean NOT NULL DEFAULT false,
    "EnableMomoQRGenerator" boolean NOT NULL DEFAULT false,
    "AllowTransferCommissionAmount" boolean NOT NULL DEFAULT false
);

CREATE TABLE "GroupCategoryCode" (
    "Id" serial PRIMARY KEY,
    "BankId" bigint,
    "CategoryCodeId" int,
    "AutoSettlementDays" int
);

CREATE TABLE "MomoPayAutoSettelmentTransactions" (
    "Id" bigserial PRIMARY KEY,
    "TransactionId" bigint,
    "CreationDate" timestamp,
    "SettelmentDate" timestamp,
    "Source" int
);

CREATE TABLE "MomoPayTransactionCommission" (
    "Id" bigserial PRIMARY KEY,
    "TransactionId" bigint,
    "CommissionAmount" bigint
);

CREATE TABLE "MomoPayCallBackRequest" (
    "IdGuid" uuid PRIMARY KEY,
    "CallBackType" bigint,
    "CallBackStatus" int,
    "HostRefId" int,
    "MerchantRefId" bigint,
    "TerminalNodeId" int,
    "TransactionId" bigint,
    "MasterTransactionId" bigint,
    "TransactionAmount" bigint,
    "TransactionDeliveryAmount" bigint,
    "TransactionLogisticFees" bigint,
    "MerchantBalance" bigint,
    "MerchantDebt" bigint,
    "MobileNumber" text,
    "AuthReqId" text,
    "BaseURL" text,
    "MomoPayApiUser" text,
    "MomoPayApiPassword" text,
    "ResponseStr" text,
    "IsProcessing" boolean NOT NULL DEFAULT false
);

CREATE TABLE "MomoPayRefundTxnDetails" (
    "Id" bigserial PRIMARY KEY,
    "MasterTransactionId" bigint,
    "TransactionId" bigint,
    "MerchantRefId" bigint,
    "TerminalNodeId" int,
    "Stage" int,
    "Status" int,
    "Reason" text,
    "DateTime" timestamp,
    "TransactionAmount" bigint,
    "TransactionDeliveryAmount" bigint,
    "TransactionLogisticFees" bigint
);

CREATE TABLE "MomoPayTransferAfterDeliveryStatus" (
    "Id" bigserial PRIMARY KEY,
    "TransactionId" bigint,
    "MerchantRefId" bigint,
    "NetAmount" bigint,
    "RefundDeliveryAmount" bigint,
    "RefundedLogisticFees" bigint,
    "IsSettled" boolean NOT NULL DEFAULT false,
    "HoldReason" int,
    "HoldRequestRefId" uuid,
    "SettlementTransactionId" bigint
);

CREATE TABLE "MomoPaySettelmentAfterDelivery" (
    "Id" bigserial PRIMARY KEY,
    "TransactionId" bigint,
    "MerchantRefId" bigint,
    "DeliveryAmount" bigint,
    "LogisticFeesAmount" bigint,
    "LogisticMobileNumber" text,
    "IsSettled" boolean NOT NULL DEFAULT false
);

CREATE TABLE "MomoPayHoldRefundRequest" (
    "Id" bigserial PRIMARY KEY,
    "MerchantRefId" bigint,
    "RefundTransactionAmount" bigint,
    "Status" int
);

CREATE TABLE "ExceptionDetails" (
    "Id" bigserial PRIMARY KEY,
    "CommunicationLogId" bigint,
    "Message" text,
    "StackTrace" text,
    "CreatedAt" timestamp
);

CREATE TABLE "CommunicationLog" (
    "Id" bigserial PRIMARY KEY,
    "ServiceName" text,
    "RequestDateTime" text,
    "MerchantRefId" bigint,
    "TerminalNodeId" int,
    "TransactionLogId" bigint,
    "InternalRequest" text,
    "InternalResponse" text,
    "ExternalRequest" text,
    "ExternalResponse" text,
    "MessageFormatId" int,
    "MessageTypeId" int,
    "ElapsedTime" bigint,
    "Status" int,
    "ResponseCode" text,
    "ResponseDescription" text
);

CREATE TABLE "BankConfiguration" (
    "BankId" bigserial PRIMARY KEY,
    "HostRefIdForNotification" int
);

CREATE TABLE "SMSLog" (
    "Id" bigserial PRIMARY KEY,
    "SMSAPIType" int,
    "MobileNumber" text,
    "Message" text,
    "Response" text,
    "BankId" bigint,
    "RequestDateTime" timestamp,
    "ResponseDateTime" timestamp
);

CREATE TABLE "QROrder" (
    "TxnId" text PRIMARY KEY,
    "PWMSTxnId" bigint,
    "MerchantId" text,
    "TerminalId" text,
    "Amount" numeric,
    "MerchantReference" text,
    "ISOQR" text,
    "Validity" timestamp
);

-- A host the middleware talks to; HostsFactory makes each row the communicator its
-- MessageFormat (Common.Constants.MessageFormat) names.
CREATE TABLE "Host" (
    "HostID" serial PRIMARY KEY,
    "HostRefId" int NOT NULL,
    "BankId" bigint,
    "HostName" text,
    "MessageFormat" int NOT NULL,
    "MessageType" int NOT NULL,
    "ServerIP" text,
    "ServerPort" int NOT NULL DEFAULT 0,
    "ServerIP2" text,
    "ServerPort2" int,
    "ConnectionTimeout" int NOT NULL DEFAULT 30000,
    "ReadTimeout" int NOT NULL DEFAULT 30000,
    "WriteTimeout" int NOT NULL DEFAULT 30000,
    "APIUserId" text,
    "APIUserPassword" text,
    "MoMoPayTargetEnvironment" text,
    "MomoPayCollectionPrimaryKey" text,
    "MomoPayDisbursmentPrimaryKey" text,
    "MomoPaySMSVersion" int,
    "CorrelationId" text
);

-- Back-office tables (SOLRANEX.TransactionManagement).
CREATE TABLE "ApprovalBatch" (
    "ID" serial PRIMARY KEY,
    "ParentId" int,
    "Status" int,
    "IsSettle" boolean NOT NULL DEFAULT false,
    "RejectReason" text,
    "MakerId" bigint,
    "CheckerId" bigint,
    "UpdateDate" timestamp,
    "AMSId" bigint
);

CREATE TABLE "ApprovalBatchDetail" (
    "Id" serial PRIMARY KEY,
    "BatchId" int,
    "AMSTransactionId" bigint,
    "StatusId" int
);

CREATE TABLE "AggAMSTransactions" (
    "Id" bigserial PRIMARY KEY,
    "BatchId" bigint,
    "MerchantRefId" bigint,
    "Amount" bigint,
    "IsSettled" boolean NOT NULL DEFAULT false,
    "IsSuspect" boolean NOT NULL DEFAULT false,
    "WithdrawalAMSId" bigint
);

CREATE TABLE "AMSBalance" (
    "AMSBalanceId" bigserial PRIMARY KEY,
    "MerchantRefId" bigint,
    "Balance" bigint
);

CREATE TABLE "ShadowBalance" (
    "Id" bigserial PRIMARY KEY,
    "MerchantRefId" bigint,
    "CurrentBalance" bigint
);

CREATE TABLE "AMSBalanceAudit" (
    "Id" bigserial PRIMARY KEY,
    "AMSBalanceId" bigint,
    "CreateDate" timestamp,
    "AuditMessage" text
);

CREATE TABLE "ShadowBalanceAudit" (
    "Id" bigserial PRIMARY KEY,
    "MerchantRefId" bigint,
    "OriginalTrxnId" bigint,
    "CreateDate" timestamp,
    "AuditMessage" text
);

CREATE TABLE "AMSTransactionsAudit" (
    "Id" bigserial PRIMARY KEY,
    "AMSTxnID" bigint,
    "TrxnId" bigint,
    "CreateDateTime" timestamp,
    "AuditMessage" text
);

CREATE TABLE "UserProfile" (
    "UserId" bigserial PRIMARY KEY,
    "UserName" text,
    "MerchantRefId" bigint
);

CREATE TABLE "SendEmailLogs" (
    "Id" bigserial PRIMARY KEY,
    "Email" text,
    "TxnId" bigint,
    "RequestDateTime" timestamp
);

CREATE TABLE "Dispute" (
    "Id" bigserial PRIMARY KEY,
    "TransactionId" bigint,
    "Reason" text,
    "CreateDate" timestamp
);

