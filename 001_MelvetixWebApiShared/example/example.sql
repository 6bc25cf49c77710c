-- The example's table and procedure, in the MariaDB database behind the SQL Server stand-in.
CREATE TABLE IF NOT EXISTS example_cards (id INT PRIMARY KEY, holder VARCHAR(50), amount DECIMAL(10,2));
INSERT IGNORE INTO example_cards VALUES (1, 'Ann Lee', 12.50), (2, 'Bob Ray', 7.25), (3, 'Cy Day', 30.00);
CREATE OR REPLACE PROCEDURE example_get_cards(IN p_min_amount DECIMAL(10,2))
    SELECT id, holder, amount FROM example_cards WHERE amount >= p_min_amount ORDER BY id;
