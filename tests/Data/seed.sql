-- The table the ODBC test reads (.ci/run loads this file into database "reports" as user "reports").
DROP TABLE IF EXISTS customers;
CREATE TABLE customers (id integer PRIMARY KEY, name text NOT NULL, city text);
COPY customers (id, name, city) FROM stdin;
1	Ann	Oslo
2	Bo	Lund
3	Cy	Turku
\.
