CREATE TABLE LoaderType (
    LoaderTypeID int NOT NULL PRIMARY KEY,
    Name nvarchar(100) NOT NULL
);

CREATE TABLE ControlSource (
    ControlSourceID int NOT NULL PRIMARY KEY,
    LoaderTypeID int NOT NULL REFERENCES LoaderType (LoaderTypeID),
    Name nvarchar(100) NOT NULL,
    Source nvarchar(1000) NOT NULL
);
