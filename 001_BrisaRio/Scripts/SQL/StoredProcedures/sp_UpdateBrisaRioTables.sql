-- Brings an existing BrisaRio database to BrisaRioFunctions.LatestBrisaRioDBVersion.
-- DatabaseCreateUpdatePage runs this script, then CALLs sp_update_torvador_pro_tables().
CREATE OR REPLACE PROCEDURE sp_update_torvador_pro_tables()
LANGUAGE plpgsql
AS $$
BEGIN
    -- 1.0.0.0: the first version; nothing to change but the version itself.
    UPDATE db_version SET db_version = '1.0.0.0';
    INSERT INTO db_version (db_version)
    SELECT '1.0.0.0' WHERE NOT EXISTS (SELECT 1 FROM db_version);
END;
$$;
