#!/bin/bash
# Stand-in for SQL Server used for development/tests: prepares the PostgreSQL 15
# database td45 that the stand-in hands statements to. Idempotent; run as root.
#   TD45_USER / TD45_PASSWORD: the login (default telbezo / telbezo).
set -euo pipefail
USER_NAME="${TD45_USER:-telbezo}"
PASSWORD="${TD45_PASSWORD:-telbezo}"
DIR="$(cd "$(dirname "$0")" && pwd)"
HBA=/etc/postgresql/15/main/pg_hba.conf
export USER_NAME PASSWORD
cd /  # psql runs as postgres, which may not read the caller's directory

if ! pg_ctlcluster 15 main status >/dev/null 2>&1; then pg_ctlcluster 15 main start; fi
# Password logins over TCP from 127.0.0.1 (Debian's default pg_hba.conf has this line).
if ! grep -Eq '^host\s+all\s+all\s+127\.0\.0\.1/32\s+(scram-sha-256|md5)' "$HBA"; then
    echo "host    all    all    127.0.0.1/32    scram-sha-256" >> "$HBA"
    pg_ctlcluster 15 main reload
fi

su postgres -c "psql -v ON_ERROR_STOP=1 -qAt -v u=\"\$USER_NAME\" -v p=\"\$PASSWORD\"" <<'SQL'
SELECT format('CREATE ROLE %I LOGIN', :'u') WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = :'u')\gexec
SELECT format('ALTER ROLE %I LOGIN PASSWORD %L', :'u', :'p')\gexec
SELECT format('CREATE DATABASE td45 OWNER %I ENCODING ''UTF8'' TEMPLATE template0', :'u')
    WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = 'td45')\gexec
SQL
su postgres -c "psql -v ON_ERROR_STOP=1 -qAt -d td45 -v u=\"\$USER_NAME\"" <<SQL
SET client_min_messages = warning;
$(cat "$DIR/schema.sql")
SELECT format('GRANT ALL ON ALL TABLES IN SCHEMA public TO %I', :'u')\gexec
SELECT format('GRANT ALL ON ALL SEQUENCES IN SCHEMA public TO %I', :'u')\gexec
SELECT format('GRANT USAGE ON SCHEMA dbo TO %I', :'u')\gexec
INSERT INTO tblpfleger(login) VALUES (:'u') ON CONFLICT (login) DO NOTHING;
SQL
echo "td45 ready for login $USER_NAME on 127.0.0.1:5432"
