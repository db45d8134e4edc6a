-- Stand-in for the planning program that publishes accounts, projects, nodes, plans and plan values into this
-- database. start.sh loads it with the sqlite3 CLI when the database holds no users. Passwords are hashed the
-- Identity stand-in's way (stubs/Identity): admin@planeval.local / Admin-2026, planner@planeval.local / Planner-2026.
BEGIN;
INSERT INTO AspNetUsers (Id, UserName, Email, FullName, PasswordHash) VALUES
 ('u-admin', 'admin@planeval.local', 'admin@planeval.local', 'Sample Admin', 'B+Z0YQzeZBYHcXBNASdAam0oKfFsGoeQlUqCPArmxUJHRdtaHmd9n6KUFsXecdu1'),
 ('u-planner', 'planner@planeval.local', 'planner@planeval.local', 'Sample Planner', 'r7WVeN2jbv9aPCez2duKAzBOC4jYYXa6JHi1l6c2ln0uFrzWwa1kNuBb4X3XZgir');
INSERT INTO AspNetUserRoles (UserId, RoleId) SELECT 'u-admin', Id FROM AspNetRoles WHERE Name = 'admin';

-- ValueType: 1 Aggregate, 6 FeatureData, 7 Projection, 8 Budget, 9 ParticipationRate; weight types: 0 AHP, 1 DirectPoint, 2 ValueFunction.
INSERT INTO Projects (Id, ProjectGuid, Name, ObjectiveWeightType, PlanWeightType, LockValueFunctionBounds) VALUES
 (1, randomblob(16), 'Forest plan (pairwise)', 0, 0, 0),
 (2, randomblob(16), 'Recreation plan (direct points, value functions)', 1, 2, 0);
INSERT INTO Nodes (Id, Guid, Name, LeafNode, ValueType, ColumnName, Unit, NodeIndex, NodeDepth, Parent_Id, Project_Id) VALUES
 (1, randomblob(16), 'Overall value', 0, 1, NULL, NULL, 0, 0, NULL, 1),
 (2, randomblob(16), 'Economy', 0, 1, NULL, NULL, 1, 1, 1, 1),
 (3, randomblob(16), 'Net income', 1, 7, 'Income', 'k€', 2, 2, 2, 1),
 (4, randomblob(16), 'Timber volume', 1, 6, 'Volume', 'm³', 3, 2, 2, 1),
 (5, randomblob(16), 'Deadwood', 1, 8, 'Deadwood', 'm³/ha', 4, 1, 1, 1),
 (6, randomblob(16), 'Overall value', 0, 1, NULL, NULL, 0, 0, NULL, 2),
 (7, randomblob(16), 'Visitors', 1, 7, 'Visitors', '1000/yr', 1, 1, 6, 2),
 (8, randomblob(16), 'Trail users', 1, 9, 'Share', '%', 2, 1, 6, 2);
INSERT INTO Plans (Id, Guid, Name, Project_Id) VALUES
 (1, randomblob(16), 'Business as usual', 1), (2, randomblob(16), 'Conservation', 1), (3, randomblob(16), 'Intensive', 1),
 (4, randomblob(16), 'New trails', 2), (5, randomblob(16), 'No change', 2);
INSERT INTO PlanValues (NodeId, PlanId, Period, Year, Value) VALUES
 (3, 1, 1, 2025, 120), (3, 1, 2, 2035, 130), (3, 1, 3, 2045, 125),
 (3, 2, 1, 2025, 80), (3, 2, 2, 2035, 85), (3, 2, 3, 2045, 90),
 (3, 3, 1, 2025, 160), (3, 3, 2, 2035, 150), (3, 3, 3, 2045, 140),
 (4, 1, 1, 2025, 5400), (4, 1, 2, 2035, 5600), (4, 1, 3, 2045, 5700),
 (4, 2, 1, 2025, 3900), (4, 2, 2, 2035, 4300), (4, 2, 3, 2045, 4800),
 (4, 3, 1, 2025, 7200), (4, 3, 2, 2035, 6800), (4, 3, 3, 2045, 6500),
 (5, 1, 1, 2025, 8), (5, 1, 2, 2035, 9), (5, 1, 3, 2045, 10),
 (5, 2, 1, 2025, 12), (5, 2, 2, 2035, 18), (5, 2, 3, 2045, 24),
 (5, 3, 1, 2025, 4), (5, 3, 2, 2035, 4), (5, 3, 3, 2045, 5),
 (7, 4, 1, 2025, 40), (7, 4, 2, 2035, 55), (7, 4, 3, 2045, 60),
 (7, 5, 1, 2025, 40), (7, 5, 2, 2035, 42), (7, 5, 3, 2045, 43),
 (8, 4, 1, 2025, 30), (8, 4, 2, 2035, 45), (8, 4, 3, 2045, 50),
 (8, 5, 1, 2025, 30), (8, 5, 2, 2035, 31), (8, 5, 3, 2045, 31);

-- The planner reaches project 1 through their own Permissions and project 2 through a group's.
INSERT INTO Permissions (Id, Project_Id) VALUES (1, 1), (2, 2);
INSERT INTO NodePermissions (Node_Id, Permissions_Id) VALUES (1, 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 2), (7, 2), (8, 2);
INSERT INTO UserPermissions (User_Id, Permissions_Id) VALUES ('u-planner', 1);
INSERT INTO Groups (Id, Guid, Name, Permissions_Id, Project_Id) VALUES (1, randomblob(16), 'Recreation planners', 2, 2);
INSERT INTO UserGroups (User_Id, Group_Id) VALUES ('u-planner', 1);
COMMIT;
