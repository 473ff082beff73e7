-- Creates the BrisaRio database's tables and seeds them.
-- DatabaseCreateUpdatePage runs this script in a new BrisaRio database (pgcrypto and uuid-ossp installed),
-- then CALLs sp_create_torvador_pro_tables().
CREATE OR REPLACE PROCEDURE sp_create_torvador_pro_tables()
LANGUAGE plpgsql
AS $$
BEGIN
    CREATE TABLE IF NOT EXISTS db_version (
        db_version varchar(20) NOT NULL
    );

    CREATE TABLE IF NOT EXISTS user_roles (
        id serial PRIMARY KEY,
        user_role_id uuid NOT NULL UNIQUE DEFAULT gen_random_uuid(),
        role_name varchar(100) NOT NULL,
        role_description text,
        is_system_defined boolean NOT NULL DEFAULT false,
        user_role_status varchar(20)
    );

    CREATE TABLE IF NOT EXISTS user_role_permission (
        id serial PRIMARY KEY,
        user_role_permission_id uuid NOT NULL UNIQUE DEFAULT gen_random_uuid(),
        user_role_id uuid NOT NULL REFERENCES user_roles (user_role_id),
        permission_name varchar(100)
    );

    CREATE TABLE IF NOT EXISTS state_master (
        id integer PRIMARY KEY,
        state_name varchar(100) NOT NULL,
        short_name varchar(10)
    );

    CREATE TABLE IF NOT EXISTS year_master (
        id integer PRIMARY KEY,
        short_year integer,
        financial_year varchar(9) NOT NULL,
        assessment_year varchar(9) NOT NULL
    );

    CREATE TABLE IF NOT EXISTS users (
        id serial PRIMARY KEY,
        user_id uuid NOT NULL UNIQUE DEFAULT gen_random_uuid(),
        user_role_id uuid REFERENCES user_roles (user_role_id),
        full_name varchar(200),
        building_flat_no varchar(100),
        floor_no varchar(50),
        building_name varchar(200),
        road_street varchar(200),
        area_locality varchar(200),
        state_id integer,
        city varchar(100),
        pin_code varchar(10),
        user_name varchar(100) NOT NULL UNIQUE,
        user_password text, -- a salted hash: crypt(password, gen_salt('bf'))
        contact_person varchar(200),
        designation varchar(100),
        mobile_no varchar(20),
        email_id varchar(200),
        last_login_date timestamp,
        last_password_change_date timestamp,
        is_system_defined boolean NOT NULL DEFAULT false,
        created_date timestamp NOT NULL DEFAULT now(),
        user_status varchar(20),
        remarks text
    );

    CREATE TABLE IF NOT EXISTS registration_details (
        id serial PRIMARY KEY,
        registration_detail_id uuid NOT NULL UNIQUE DEFAULT gen_random_uuid(),
        registration_type bytea,
        user_name varchar(100),
        user_password bytea,
        first_name varchar(100),
        last_name varchar(100),
        company_name varchar(200),
        gstin varchar(15),
        pan_no varchar(10),
        gstin_wef timestamp,
        client_type varchar(50),
        industry varchar(100),
        profession varchar(100),
        contact_person varchar(200),
        block_flat_no varchar(100),
        building_name varchar(200),
        street_road varchar(200),
        area_locality varchar(200),
        state_id integer,
        city varchar(100),
        pin_code varchar(10),
        phone_no varchar(20),
        mobile_no varchar(20),
        email_id varchar(200),
        partner_name varchar(200),
        registration_date timestamp,
        analytics_date timestamp,
        client_status varchar(20)
    );

    CREATE TABLE IF NOT EXISTS products_master (
        id integer PRIMARY KEY,
        product_name varchar(100) NOT NULL
    );

    CREATE TABLE IF NOT EXISTS licenses (
        id serial PRIMARY KEY,
        license_id uuid NOT NULL UNIQUE DEFAULT gen_random_uuid(),
        product_id integer NOT NULL REFERENCES products_master (id),
        license_type bytea,
        product_type varchar(50),
        product_key varchar(100),
        machine_id bytea,
        activation_id bytea,
        activation_date timestamp,
        demo_date bytea,
        license_status varchar(50),
        remarks text
    );

    CREATE TABLE IF NOT EXISTS client_pc_details (
        id serial PRIMARY KEY,
        client_pc_detail_id uuid NOT NULL UNIQUE DEFAULT gen_random_uuid(),
        client_pc_name varchar(100),
        client_pc_mac_id varchar(50),
        client_pc_ip varchar(50),
        entry_date timestamp
    );

    CREATE TABLE IF NOT EXISTS mail_accounts (
        id serial PRIMARY KEY,
        mail_account_id uuid NOT NULL UNIQUE DEFAULT gen_random_uuid(),
        account_name varchar(100),
        mail_provider varchar(100),
        email_id varchar(200),
        mail_password bytea,
        outgoing_mail_server varchar(200),
        incoming_mail_server varchar(200),
        outgoing_mail_port integer,
        incoming_mail_port integer,
        incoming_mail_ssl boolean,
        outgoing_mail_ssl boolean,
        mail_footer_text text
    );

    CREATE TABLE IF NOT EXISTS sent_mails (
        id serial PRIMARY KEY,
        sent_mail_id uuid NOT NULL UNIQUE DEFAULT gen_random_uuid(),
        email_id text,
        mail_subject text,
        mail_header text,
        mail_body text,
        mail_footer text,
        mail_attachments text,
        mail_sent_date timestamp
    );

    CREATE TABLE IF NOT EXISTS contact_details (
        id serial PRIMARY KEY,
        contact_detail_id uuid NOT NULL UNIQUE DEFAULT gen_random_uuid(),
        contact_name varchar(200),
        email_id varchar(200),
        full_address text,
        mobile_no varchar(20),
        phone_std_code varchar(10),
        phone_no varchar(20)
    );

    CREATE TABLE IF NOT EXISTS options (
        id serial PRIMARY KEY,
        option_id uuid NOT NULL UNIQUE DEFAULT gen_random_uuid(),
        option_type varchar(50) NOT NULL,
        option_name varchar(100) NOT NULL,
        option_value text,
        UNIQUE (option_type, option_name)
    );

    -- Seed
    INSERT INTO db_version (db_version)
    SELECT '1.0.0.1' WHERE NOT EXISTS (SELECT 1 FROM db_version);

    INSERT INTO user_roles (role_name, role_description, is_system_defined, user_role_status)
    SELECT 'Administrator', 'Administrator', true, 'Active'
    WHERE NOT EXISTS (SELECT 1 FROM user_roles WHERE role_name = 'Administrator');

    INSERT INTO users (user_role_id, full_name, user_name, user_password, is_system_defined, created_date, user_status)
    SELECT user_role_id, 'Administrator', 'admin', crypt('admin', gen_salt('bf')), true, now(), 'Active'
    FROM user_roles
    WHERE role_name = 'Administrator' AND NOT EXISTS (SELECT 1 FROM users WHERE user_name = 'admin');

    INSERT INTO state_master (id, state_name, short_name) VALUES
        (1, 'Andaman and Nicobar Islands', 'AN'), (2, 'Andhra Pradesh', 'AP'), (3, 'Arunachal Pradesh', 'AR'),
        (4, 'Assam', 'AS'), (5, 'Bihar', 'BR'), (6, 'Chandigarh', 'CH'), (7, 'Dadra and Nagar Haveli', 'DN'),
        (8, 'Daman and Diu', 'DD'), (9, 'Delhi', 'DL'), (10, 'Goa', 'GA'), (11, 'Gujarat', 'GJ'), (12, 'Haryana', 'HR'),
        (13, 'Himachal Pradesh', 'HP'), (14, 'Jammu and Kashmir', 'JK'), (15, 'Karnataka', 'KA'), (16, 'Kerala', 'KL'),
        (17, 'Lakshadweep', 'LD'), (18, 'Madhya Pradesh', 'MP'), (19, 'Maharashtra', 'MH'), (20, 'Manipur', 'MN'),
        (21, 'Meghalaya', 'ML'), (22, 'Mizoram', 'MZ'), (23, 'Nagaland', 'NL'), (24, 'Odisha', 'OD'),
        (25, 'Puducherry', 'PY'), (26, 'Punjab', 'PB'), (27, 'Rajasthan', 'RJ'), (28, 'Sikkim', 'SK'),
        (29, 'Tamil Nadu', 'TN'), (30, 'Tripura', 'TR'), (31, 'Uttar Pradesh', 'UP'), (32, 'West Bengal', 'WB'),
        (33, 'Chhattisgarh', 'CG'), (34, 'Uttarakhand', 'UK'), (35, 'Jharkhand', 'JH'), (36, 'Telangana', 'TS'),
        (37, 'Ladakh', 'LA')
    ON CONFLICT (id) DO NOTHING;

    -- 21 financial years (LicenseDetails.YearAvailable): id 1 = 2006-2007 ... id 21 = 2026-2027
    INSERT INTO year_master (id, short_year, financial_year, assessment_year)
    SELECT y - 2005, y, y || '-' || (y + 1), (y + 1) || '-' || (y + 2)
    FROM generate_series(2006, 2026) AS y
    ON CONFLICT (id) DO NOTHING;

    INSERT INTO products_master (id, product_name) VALUES (1, 'BrisaRio')
    ON CONFLICT (id) DO NOTHING;

    INSERT INTO options (option_type, option_name, option_value) VALUES ('SYSTEM', 'LOGINSYSTEM', 'True')
    ON CONFLICT (option_type, option_name) DO NOTHING;
END;
$$;
