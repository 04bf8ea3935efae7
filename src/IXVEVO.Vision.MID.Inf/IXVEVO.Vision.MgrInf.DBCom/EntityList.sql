-- Entity catalogue read by DBUtility.GetEntityList (MariaDB)
CREATE TABLE IF NOT EXISTS EntityList (
    EntityID INT AUTO_INCREMENT PRIMARY KEY,
    EntityName VARCHAR(100) NOT NULL,
    TableName VARCHAR(100),
    IsTable BOOLEAN NOT NULL DEFAULT TRUE,
    Description VARCHAR(255)
);
