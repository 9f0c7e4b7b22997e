-- Rows the jobs need. Hosts and service URLs point at the stand-ins of stubs/ on 127.0.0.1.

INSERT INTO "ConfParameter" ("Name", "Value") VALUES
    ('PWMSServiceURL', 'http://127.0.0.1:9104'),
    ('PayInterfaceServiceURL', 'http://127.0.0.1:9105'),
    ('PayInterfaceApiURL', 'http://127.0.0.1:9105'),
    ('MtnQrPayInterfaceServiceURL', 'http://127.0.0.1:9105'),
    ('PayInterfaceApiEnabled', 'true');

INSERT INTO "Currency" ("Id", "Describtion", "DecimalPlace") VALUES
    (818, 'EGP', 2), (840, 'USD', 2), (938, 'SDG', 2), (400, 'JOD', 3);

INSERT INTO "State" ("Id", "Name") VALUES (1, 'Cairo'), (2, 'Khartoum');

INSERT INTO "Country" ("Id", "Iso") VALUES (1, 'EGY'), (2, 'SDN');

INSERT INTO "TransactionResponse" ("Code", "Description") VALUES
    (0, 'Approved'), (5, 'Do not honour'), (14, 'Invalid card number'),
    (51, 'Insufficient funds'), (54, 'Expired card'), (55, 'Incorrect PIN');

INSERT INTO "InventoryTerminal" ("NodeId", "SerialNumber") VALUES (1, 'SN-PAX-A920-000123456789');
