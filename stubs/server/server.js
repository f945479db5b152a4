// Stand-in for the game's socket.io server: no game rules. It prints each connection, disconnection and each
// event a client emits as `name json`, and emits each line typed on its standard input (`name json`) to every
// connected client.
const http = require('http');
const readline = require('readline');
const { Server } = require('socket.io');

const port = Number(process.env.PORT || 4567);
const server = http.createServer();
const io = new Server(server);

io.on('connection', (socket) => {
  console.log(`connection ${socket.id}`);
  socket.onAny((name, data) => console.log(`${name} ${JSON.stringify(data)}`));
  socket.on('disconnect', (reason) => console.log(`disconnection ${socket.id} ${reason}`));
});

readline.createInterface({ input: process.stdin }).on('line', (line) => {
  const space = line.indexOf(' ');
  try {
    io.emit(line.slice(0, space), JSON.parse(line.slice(space + 1)));
  } catch (error) {
    console.log(`not sent, expected "name json": ${error.message}`);
  }
});

server.listen(port, 'localhost', () => console.log(`listening on localhost:${port}`));
