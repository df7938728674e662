insert into users(username, password) values('alice', 'alice123');
insert into users(username, password) values('bob', 'bob123');
insert into users(username, password) values('carol', 'carol123');
