CREATE INDEX IF NOT EXISTS pl_number ON Players(TeamID, Number);
