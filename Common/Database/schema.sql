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

CREATE TABLE "ExceptionLog" (
    "Id" bigserial PRIMARY KEY,
    "CommunicationLogId" bigint NOT NULL,
    "Message" text,
    "StackTrace" text,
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
