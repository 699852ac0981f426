-- Stand-in for the database service's data: the tables and columns that the parts' queries use
-- (022, 003, 007, 028), with a small sample game. Run once when the service makes a new SQLite file.
CREATE TABLE Teams (ID INTEGER PRIMARY KEY, Name TEXT, ShortName TEXT, Logo TEXT, City TEXT);
CREATE TABLE Players (ID INTEGER PRIMARY KEY, TeamID INTEGER, Number TEXT, Name TEXT, Pos INTEGER);
CREATE TABLE GameInfo (Key TEXT, Value TEXT);
CREATE TABLE GameEvent (ID INTEGER PRIMARY KEY, Player1 INTEGER, Player2 TEXT, Type INTEGER, Time TEXT, Period INTEGER);
CREATE TABLE RenameTable (Key TEXT, Value TEXT);
CREATE TABLE Races (RaceId TEXT, Name TEXT, Place TEXT);
CREATE TABLE Events (Name TEXT, Place TEXT, Date TEXT);
CREATE TABLE Rankings (RaceId TEXT, RankingNr TEXT, Name TEXT);
CREATE TABLE Participants (Id TEXT, FamilyName TEXT, GivenName TEXT, Nation TEXT, Nation_Title TEXT);
CREATE TABLE PatrolTeams (RaceId TEXT, Bib TEXT, Name TEXT);

INSERT INTO Teams VALUES (0, 'Home Club', 'HOM', 'home.png', 'Northtown'), (1, 'Away Club', 'AWY', 'away.png', 'Southtown');
INSERT INTO Players VALUES (1, 0, '7', 'First Home', 1), (2, 0, '10', 'Second Home', 2), (3, 1, '9', 'First Away', 1);
INSERT INTO GameInfo VALUES ('Arena', 'Central Arena'), ('Date', '2024-01-20');
INSERT INTO GameEvent (Player1, Player2, Type, Time, Period) VALUES (0, '2', 1, '12:00', 1), (1, '1', 1, '12:00', 1);
INSERT INTO RenameTable VALUES ('Nation', 'Country');
INSERT INTO Races VALUES ('R1', 'Sprint', 'Hill Stadium');
INSERT INTO Events VALUES ('Winter Cup', 'Hill Stadium', '2024-01-20');
INSERT INTO Rankings VALUES ('R1', '1', 'Intermediate 1');
INSERT INTO Participants VALUES ('P1', 'Smith', 'Anna', 'NOR', '');
INSERT INTO PatrolTeams VALUES ('R1', '11', 'Team North');
