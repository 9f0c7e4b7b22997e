-- Rows the jobs need. Hosts and service URLs point at the stand-ins of stubs/ on 127.0.0.1.

INSERT INTO "ConfParameter" ("Name", "Value") VALUES
    ('PWMSServiceURL', 'http://127.0.0.1:9104'),
    ('PayInterfaceServiceURL', 'http://127.0.0.1:9105'),
    ('PayInterfaceApiURL', 'http://127.0.0.1:9105'),
    ('MtnQrPayInterfaceServiceURL', 'http://127.0.0.1:9105'),
    ('PayInterfaceApiEnabled', 'true');
