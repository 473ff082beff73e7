-- Brings an existing BrisaRio database to BrisaRioFunctions.LatestBrisaRioDBVersion.
-- DatabaseCreateUpdatePage runs this script, then CALLs sp_update_torvador_pro_tables().
CREATE OR REPLACE PROCEDURE sp_update_torvador_pro_tables()
LANGUAGE plpgsql
AS $$
BEGIN
    -- 1.0.0.0: the first version; nothing to change but the version itself.
    -- 1.0.0.1: user passwords are kept as salted hashes, no longer encrypted under a key.
    IF (SELECT data_type FROM information_schema.columns WHERE table_name = 'users' AND column_name = 'user_password') = 'bytea' THEN
        ALTER TABLE users ALTER COLUMN user_password TYPE text
            USING crypt(pgp_sym_decrypt(user_password, 'YOUR_ENCRYPTION_KEY'), gen_salt('bf'));
    END IF;
    UPDATE db_version SET db_version = '1.0.0.1';
    INSERT INTO db_version (db_version)
    SELECT '1.0.0.1' WHERE NOT EXISTS (SELECT 1 FROM db_version);
END;
$$;
