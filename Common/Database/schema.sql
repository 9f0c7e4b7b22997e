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
