-- Rows the jobs need. Hosts and service URLs point at the stand-ins of stubs/ on 127.0.0.1.

INSERT INTO "ConfParameter" ("Name", "Value") VALUES
    ('PWMSServiceURL', 'http://127.0.0.1:9104'),
    ('PayInterfaceServiceURL', 'http://127.0.0.1:9105'),
    ('PayInterfaceApiURL', 'http://127.0.0.1:9105'),
    ('MtnQrPayInterfaceServiceURL', 'http://127.0.0.1:9105'),
    ('PayInterfaceApiEnabled', 'true'),
    ('PushNotificationServiceURL', 'http://127.0.0.1:9108/send'),
    ('PushNotificationServerKey', 'solranex-push-server-key');

INSERT INTO "Currency" ("Id", "Describtion", "DecimalPlace") VALUES
    (818, 'EGP', 2), (840, 'USD', 2), (938, 'SDG', 2), (400, 'JOD', 3);

INSERT INTO "State" ("Id", "Name") VALUES (1, 'Cairo'), (2, 'Khartoum');

INSERT INTO "Country" ("Id", "Iso") VALUES (1, 'EGY'), (2, 'SDN');

INSERT INTO "TransactionResponse" ("Code", "Description") VALUES
    (0, 'Approved'), (5, 'Do not honour'), (14, 'Invalid card number'),
    (51, 'Insufficient funds'), (54, 'Expired card'), (55, 'Incorrect PIN');

INSERT INTO "InventoryTerminal" ("NodeId", "SerialNumber") VALUES (1, 'SN-PAX-A920-000123456789');

INSERT INTO "ConfParameter" ("Name", "Value") VALUES ('RC5EncryptionKey', 'SOLRANEX-log-key-0001');

-- MessageFormat: 1 ISO (EBS), 4 FDSoap, 5 MomoPayType, 6 ISO_TYPE_MoMoPay; MessageType: 1 ISO, 2 HTTP.
INSERT INTO "Host" ("HostRefId", "BankId", "HostName", "MessageFormat", "MessageType", "ServerIP", "ServerPort", "APIUserId", "APIUserPassword", "MoMoPayTargetEnvironment") VALUES
    (10, 1, 'MoMo API', 5, 2, 'http://127.0.0.1:9106/', 0, 'momo-api-user', 'momo-api-key', 'sandbox'),
    (11, 1, 'MoMo API refunds', 6, 2, 'http://127.0.0.1:9106/', 0, 'momo-api-user', 'momo-api-key', 'sandbox'),
    (20, NULL, 'EBS switch', 1, 1, '127.0.0.1', 9101, NULL, NULL, NULL),
    (30, NULL, 'Card gateway (SOAP)', 4, 2, 'http://127.0.0.1:9103/', 0, 'gateway-user', 'gateway-password', NULL);

-- Notification hosts (MessageFormat 8 SharedType, 7 MOMOPayNotificationFormat) and the banks that
-- use them: bank 2 the shared host, banks 3 and 4 the MoMo SMS API in versions 1 and 2; bank 5 has
-- no notification host.
INSERT INTO "Host" ("HostRefId", "HostName", "MessageFormat", "MessageType", "ServerIP", "MomoPaySMSVersion", "MoMoPayTargetEnvironment", "CorrelationId") VALUES
    (50, 'Bank notification host', 8, 2, 'http://127.0.0.1:9107/', NULL, NULL, NULL),
    (40, 'MoMo SMS v1', 7, 2, 'http://127.0.0.1:9106/', 1, 'SOLRANEX', NULL),
    (41, 'MoMo SMS v2', 7, 2, 'http://127.0.0.1:9106/', 2, 'SOLRANEX', 'solranex-sms');

INSERT INTO "BankConfiguration" ("BankId", "HostRefIdForNotification") VALUES (2, 50), (3, 40), (4, 41), (5, NULL);
