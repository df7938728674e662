create table users(
    username varchar(255) not null primary key,
    password varchar(255) not null
);

create table messages(
    username varchar(255) not null,
    content varchar(4096),
    date datetime not null default current_timestamp
);
